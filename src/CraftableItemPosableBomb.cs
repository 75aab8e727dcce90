/*
 * A placed bomb that waits two seconds, then pushes the local character away if it stands within
 * five units, and then removes itself. The push first re-enables the character's custom physics
 * and turns a kinematic body dynamic. It then applies an impulse and copies the same vector into
 * the controller's customForce.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CraftableItemPosableBomb : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(IEStartEffect());
    }

    IEnumerator IEStartEffect()
    {
        yield return new WaitForSeconds(2);

        // Force jump for current character
        if (CharacterContainer.Mine != null)
        {
            //Reenable physics
            PlatformerCharacter2DCustom characterPhysics = CharacterContainer.Mine.GetComponent<PlatformerCharacter2DCustom>();
            if (characterPhysics != null)
            {
                characterPhysics.ForceReEnablePhysics();
            }
            Rigidbody2D rigidbody = CharacterContainer.Mine.GetComponent<Rigidbody2D>();
            if (rigidbody != null)
            {
                float power = 30f;
                float maxdistance = 5f;
                Vector3 direction = transform.position - rigidbody.transform.position;
                float distance = Vector2.Distance(transform.position, rigidbody.transform.position);
                
                if (distance <= maxdistance)
                {
                    // Flipping the bomb-minus-character vector makes the push point from the bomb
                    // toward the character.
                    direction = -direction.normalized;
                    // The expression reduces to 1/distance clamped to 0.8: at distance 2 the
                    // factor is 0.5 and the impulse strength 15; at 1.25 or closer it caps at 0.8,
                    // giving 24.
                    float distancePowerBasedMultiplier = Mathf.Clamp(((maxdistance / distance) / maxdistance), 0f, 0.8f);
                    direction = direction * distancePowerBasedMultiplier;
                    //Do not do matrix calculation without body dynamic update
                    if (rigidbody.bodyType == RigidbodyType2D.Kinematic)
                    {
                        // AddForce has no effect on a kinematic body, so the body is made dynamic
                        // before the impulse.
                        rigidbody.bodyType = RigidbodyType2D.Dynamic;
                    }
                    rigidbody.AddForce(direction * power, ForceMode2D.Impulse);
                    if(characterPhysics != null)
                    {
                        characterPhysics.customForce = direction * power;
                    }
                }
            }
            
        }

        // Every branch reaches this line, so the bomb is removed after the delay whether or not
        // anyone was pushed.
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
