using System.Collections.Generic;
using UnityEngine;

namespace PRILETEC.Databases
{
    /// <summary>
    /// The legacy items (EnumItemId) and their icons.
    /// </summary>
    public class ItemsManager : MonoBehaviour
    {
        public class ItemSetting
        {
            public Sprite Icon;
        }

        public static ItemsManager Main;

        public List<Sprite> icons; // one per EnumItemId, in its order

        private void Awake()
        {
            Main = this;
        }

        public ItemSetting GetSetting(EnumItemId itemId)
        {
            return new ItemSetting { Icon = (int)itemId < icons.Count ? icons[(int)itemId] : null };
        }
    }
}

namespace PRILETEC.Worlds
{
}
