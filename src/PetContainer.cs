using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PetContainer : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, 7.5f, 0f);
    public float speed = 3.0f;
    public float minDistanceBeforeStop = 0.5f;
    private float TIME_BETWEEN_NEW_MOVE_POSITION = 0.5f;       
    private float MAX_MARGIN_MOVE_Y_WILD = 2f;
    private float MAX_MARGIN_MOVE_X_WILD = 6f;
    private float MAX_MARGIN_MOVE_Y_WHEN_ATTACK = 1f;
    private float MAX_MARGIN_MOVE_X_WHEN_ATTACK = 2f;
    private float MARGIN_PET_FLOAT_FROM_MAP_LIMITS = 1f;
    private float MAX_DISTANCE_FROM_CURRENT_POSITION = 3f;
    private float MAX_DISTANCE_FROM_INITIAL_POSITION = 8f;
    private float MIN_DISTANCE_TO_MOVE = 0.8f;
    private float MIN_DISTANCE_FROM_TARGET_WHEN_ATTACK = 2f;
    private float TIME_BEFORE_FULL_SIZE_WHEN_APPEARS = 0.2f;
    public CharacterContainer owner;
    SkinManager skinManager;
    bool isArrivedNearDestination;
    Vector2 initialPosition;
    Vector2 nextDestination;
    bool isAutoMoving = false;
    int Seed;
    DateTime CreatedAt;
    public ParticleSystem particleBlood;

    public int DBId;
    public GameObject goLifeText;
    public GameObject goLifeBar;
    public GameObject goGhostLifeBar;
    public GameObject goPanelPetInfo;
    public GameObject goTextLevel;
    int level;
    private int xp;
    int MaxLife;
    private float CurrentHP;
    private float GhostHP;
    string CurrentPlayernameTarget;
    public STCSendInfoRoom_WildPets petData;
    public List<GdbCharacterInventoryItem> foodItems = new List<GdbCharacterInventoryItem>();
    private static readonly Dictionary<int, Vector3> lastDeathPositions = new Dictionary<int, Vector3>();
    private const bool ENABLE_PET_MANAGER_UI = false;

    UIMapElementActionButton actionButton;
    bool isInterfacePinned = false;
    bool isDisappearing = false;
    const float DEATH_ANIM_POP_DURATION   = 0.12f;
    const float DEATH_ANIM_SHRINK_DURATION = 0.55f;
    public const float TIME_BEFORE_HIDE_PANEL_INFO = 20f;
    IEnumerator coroutineShowPetInfoTemp;
    bool IsAttackedByMePeriod = false;
    IEnumerator coroutineAnimateGhostLifeBar;
    const float GHOST_LIFE_BAR_ANIMATION_SPEED = 2.0f;
    bool isShaking = false;
    IEnumerator coroutineShakePet;
    Vector3 originalPosition;
    const float SHAKE_INTENSITY = 0.1f;
    const float SHAKE_SPEED = 40f;
    Coroutine coroutineHitFlash;
    const float HIT_FLASH_DURATION = 0.05f;
    Coroutine coroutineThrowLunge;
    Transform throwLungeSkin;
    Vector3 throwLungeSkinOrigin;
    const float THROW_LUNGE_DISTANCE = 0.12f;
    const float THROW_LUNGE_HOLD = 0.05f;
    const float THROW_LUNGE_RETURN = 0.1f;
    SpriteRenderer[] hitFlashRenderers;
    Color[] hitFlashOriginalColors;

    void LateUpdate()
    {

    }

    
    void Update()
    {
        if (skinManager == null)
        {          
            skinManager = GetComponentInChildren<SkinManager>();
        }                          
       

        if (!isShaking)
        {
            Vector2 currentLoopDestination;
            if (IsWild())
            {
                currentLoopDestination = nextDestination;
            }
            else
            {
                currentLoopDestination = owner.transform.position;
            }       

            if (Vector2.Distance(currentLoopDestination, transform.position) > minDistanceBeforeStop)
            {
                isArrivedNearDestination = false;
                 // Réduire la variabilité de la vitesse
                 float step = speed * Time.deltaTime * (UnityEngine.Random.value * 0.8f + 0.8f);
                transform.position = Vector3.MoveTowards(transform.position, currentLoopDestination, step);
                SetSideLookingToPosition(currentLoopDestination);
            }
            else
            {
                isArrivedNearDestination = true;
                if (CurrentPlayernameTarget != null)
                {
                    CharacterContainer playerTarget = CharacterContainer.Find(CurrentPlayernameTarget);
                    if (playerTarget)
                    {
                        SetSideLookingToPosition(playerTarget.transform.position);
                    }
                }
             
            }      
        }   
    }


  

    public bool IsLeftSide()
    {
        if (skinManager.transform.localScale.x < 0)
        {
            return true;
        }
        return false;
    }

    private void SetSideLookingToPosition(Vector3 currentLoopDestination)
    {
        var scale = skinManager.transform.localScale.x;
        if (currentLoopDestination.x < transform.position.x)
        {
            scale = -Mathf.Abs(scale);
                      
        }
        else
        {
            scale = Mathf.Abs(scale);
        }
        skinManager.transform.localScale = new Vector2(scale, skinManager.transform.localScale.y);
    }

    internal void SetDBId(int dbId)
    {
        this.DBId = dbId;
        GetComponentInChildren<SkinManager>().SetGlobalLayer(dbId);
        this.gameObject.name = $"pet__dbId_{dbId}__";   
    }

    public static PetContainer Find(int DbId)
    {
        PetContainer[] pets = GameObject.FindObjectsByType<PetContainer>();
        foreach (PetContainer p in pets)
        {
            if (p.DBId == DbId)
            {
                return p;
            }
        }
        return null;
    }

    public bool IsTargetingPlayer(string playername)
    {
        return IsWild() && CurrentPlayernameTarget == playername;
    }

    public static bool IsAnyWildPetTargeting(string playername)
    {
        if (string.IsNullOrEmpty(playername))
        {
            return false;
        }

        PetContainer[] pets = GameObject.FindObjectsByType<PetContainer>();
        foreach (PetContainer petContainer in pets)
        {
            if (petContainer.IsTargetingPlayer(playername))
            {
                return true;
            }
        }

        return false;
    }

    public int GetCombatSeed()
    {
        return Seed;
    }

    public static bool TryGetLastDeathPosition(int dbId, out Vector3 position)
    {
        return lastDeathPositions.TryGetValue(dbId, out position);
    }

    public static void ClearDeathPositions()
    {
        lastDeathPositions.Clear();
    }

    void Start()
    {
        goPanelPetInfo.SetActive(false);               
        gameObject.AddComponent<BoxCollider2D>().isTrigger = true; // for the balls and the pointer

        transform.localScale = new Vector2(0.5f, 0.5f);
        LeanTween.scale(gameObject, new Vector2(1f, 1f), TIME_BEFORE_FULL_SIZE_WHEN_APPEARS);

        particleBlood.Stop();
        SetupSkin();    
        
    }

    void SetLifeBar(float ratio)
    {
        goLifeBar.GetComponentInChildren<Image>().fillAmount = ratio;
    }

    void SetServerConfirmedLifeBar(float ratio)
    {
        if (goGhostLifeBar != null)
        {
            goGhostLifeBar.GetComponentInChildren<Image>().fillAmount = ratio;
        }
    }


    IEnumerator IEAnimateGhostLifeBarToTarget(float targetHP)
    {
        float targetRatio = targetHP / MaxLife;

        while (GhostHP > targetHP)
        {
            // Réduire progressivement
            GhostHP = Mathf.Max(targetHP, GhostHP - (GHOST_LIFE_BAR_ANIMATION_SPEED * Time.deltaTime));

            float currentRatio = GhostHP / MaxLife;
            SetServerConfirmedLifeBar(currentRatio);

            if (GhostHP <= targetHP)
            {
                GhostHP = targetHP;
                SetServerConfirmedLifeBar(targetRatio);
                break;
            }

            yield return null;
        }
    }
       

    void SetupSkin()
    {
        SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
        foreach(SpriteRenderer sr in srs)
        {
            if(sr.sortingLayerName != CommonSettings.LAYER_BEHIND_PLAYERS)
                sr.sortingLayerName = CommonSettings.LAYER_PETS;
        }
        GetComponentInChildren<SkinManager>().SetGlobalLayer(UnityEngine.Random.Range(CommonSettings.MIN_ORDER_IN_LAYER, CommonSettings.MAX_ORDER_IN_LAYER));        
    }

        
    IEnumerator IEShakePet()
    {
        originalPosition = this.transform.position;
        isShaking = true;
        isAutoMoving = false;
        
        float shakeTime = 0f;
        float baseX = this.transform.position.x;

        while (isShaking)
        {
            shakeTime += Time.deltaTime;
            float offsetX = Mathf.Sin(shakeTime * SHAKE_SPEED) * SHAKE_INTENSITY;

            this.transform.position = new Vector3(
                baseX + offsetX,
                this.transform.position.y,
                this.transform.position.z
            );

            yield return null;
        }
         
        this.transform.position = new Vector3(baseX , this.transform.position.y, this.transform.position.z);
    }

    void StartShaking()
    {
        if (!isShaking)
        {
            
            if (coroutineShakePet != null)
                StopCoroutine(coroutineShakePet);
            coroutineShakePet = IEShakePet();
            StartCoroutine(coroutineShakePet);
        }
    }

    void StopShaking()
    {        
        if (isShaking)
        {    
            isShaking = false;                    
            
            if (coroutineShakePet != null)
            {
                StopCoroutine(coroutineShakePet);
                coroutineShakePet = null;
            }

            if (originalPosition != Vector3.zero)
            {
                this.transform.position = new Vector3(
                    originalPosition.x,
                    this.transform.position.y,
                    this.transform.position.z
                );
            }            
        }
    }
    

    public void SetOwner(CharacterContainer character)
    {
        this.owner = character;
    }

    public bool IsWild()
    {
        return this.owner == null;
    }

    public void SetXPAndAutoCalculateLifeAndLevel(int pXP)
    {
        xp = pXP;
        SetMaxLife(GameFormula.GetPetLifeFromXP(xp));
        SetLevel(GameFormula.GetLevelFromXP(xp));
    }

    void SetLevel(int lvl)
    {
        this.level = lvl;
        this.goTextLevel.GetComponent<Text>().text = this.level.ToString();
    }

    public void SetInitialPosition(Vector2 v)
    {
        this.initialPosition = v;
        this.nextDestination = v;
        this.transform.position = v;
    }

    public void SetDestination(Vector2 v)
    {
        this.nextDestination = v;
    }

    public void StartAutoMoving()
    {
        this.isAutoMoving = true;
        StartCoroutine(IEAutoMove());
    }

    public CharacterContainer GetPlayerTarget()
    {
        return CharacterContainer.Find(CurrentPlayernameTarget);
    }

    // Fonction pour obtenir un nombre aléatoire déterministe
    private float DeterministicRandom(int seed)
    {
        // Utilisation d'un algorithme de type Linear Congruential Generator (LCG)
        // pour générer un nombre pseudo-aléatoire basé sur le seed
        seed = ((seed << 13) ^ seed) * 1103515245 + 12345;
        return (float)(seed & 0x7fffffff) / (float)0x7fffffff;
    }

    // Fonction pour calculer la position du pet en fonction du temps - DÉTERMINISTE
    private Vector2 GetDeterministicCurrentPosition(int tseed)
    {
        // Utiliser le temps pour créer une phase déterministe
        // Diviser par un facteur pour ralentir le mouvement
        int timeForPhase = tseed / 2; // Séparer le temps en deux parties : une pour l'angle et une pour la distance

        // Particulariser le seed avec l'identité du pet pour obtenir un mouvement unique
        int petSeed = Seed + DBId + (int)(initialPosition.x * 1000 + initialPosition.y);

        // Utiliser le temps et le seed pour calculer un angle et une distance déterministes
        // Première partie pour l'angle - période plus lente
        float angleRad = DeterministicRandom(petSeed) * 360f * Mathf.Deg2Rad;
        float angleFrequency = 0.3f + (DeterministicRandom(petSeed + 1) * 0.4f); // Fréquence de rotation plus lente
        float angleOffset = angleRad + (timeForPhase * angleFrequency);

        // Deuxième partie pour placer le pet en ellipse - base la distance sur le temps
        // Ajouter de la variabilité aux amplitudes
        float xAmplitude = MAX_DISTANCE_FROM_INITIAL_POSITION * (0.4f + DeterministicRandom(petSeed + 2) * 0.4f);
        float yAmplitude = MAX_DISTANCE_FROM_INITIAL_POSITION * (0.3f + DeterministicRandom(petSeed + 3) * 0.3f);

        // Modifier les amplitudes avec un cycle de longue durée pour avoir des sorties plus extrêmes
        // par moments sans complètement sortir de la zone
        float extremeMomentFactor = Mathf.Sin(timeForPhase * 0.1f) * 0.3f;
        xAmplitude = Mathf.Clamp(xAmplitude + extremeMomentFactor, MAX_DISTANCE_FROM_INITIAL_POSITION * 0.3f, MAX_DISTANCE_FROM_INITIAL_POSITION * 0.9f);
        yAmplitude = Mathf.Clamp(yAmplitude + (extremeMomentFactor * 0.7f), MAX_DISTANCE_FROM_INITIAL_POSITION * 0.2f, MAX_DISTANCE_FROM_INITIAL_POSITION * 0.7f);

        Vector2 offset = new Vector2(
            Mathf.Cos(angleOffset) * xAmplitude,
            Mathf.Sin(angleOffset) * yAmplitude);

        return initialPosition + offset;
    }

    // Fonction pour calculer la position d'attaque du pet en fonction du temps - DÉTERMINISTE
    private Vector2 GetDeterministicAttackPosition(Vector2 targetPos, int tseed)
    {
        // Utiliser le temps pour créer une phase déterministe
        // Diviser par un facteur pour ralentir le mouvement et avoir des mouvements périodiques plus espacés
        int timeForPhase = tseed / 2; // Séparer le temps en deux parties : une pour l'angle et une pour la distance

        // Particulariser le seed avec l'identité du pet et la phase d'attaque pour obtenir un mouvement unique
        int attackSeed = Seed + DBId + (int)(initialPosition.x * 1000 + initialPosition.y) + 50000; // offset différent de la position normale

        // Utiliser le temps et le seed pour calculer un angle et une distance déterministes
        // Première partie pour l'angle - période plus lente et plus variée
        float angleRad = DeterministicRandom(attackSeed) * 360f * Mathf.Deg2Rad;
        float angleFrequency = 1.2f + (DeterministicRandom(attackSeed + 1) * 0.8f); // Plus rapide pour les attaques
        float angleOffset = angleRad + (timeForPhase * angleFrequency);

        // Deuxième partie pour placer le pet en ellipse - base la distance sur le temps
        // Ajouter de la variabilité aux amplitudes - plus réduites pour une attaque plus contrôlée
        float xAmplitude = MAX_MARGIN_MOVE_X_WHEN_ATTACK * (0.3f + DeterministicRandom(attackSeed + 2) * 0.7f);
        float yAmplitude = MAX_MARGIN_MOVE_Y_WHEN_ATTACK * (0.3f + DeterministicRandom(attackSeed + 3) * 0.7f);

        // Modifier les amplitudes avec un cycle de longue durée pour avoir des sorties plus extrêmes
        // mais moins prévisibles - pour éviter que les mouvements soient trop synchrones
        float extremeMomentFactor = Mathf.Sin(timeForPhase * 0.25f) * 0.2f;
        xAmplitude = Mathf.Clamp(xAmplitude + extremeMomentFactor, MAX_MARGIN_MOVE_X_WHEN_ATTACK * 0.2f, MAX_MARGIN_MOVE_X_WHEN_ATTACK);
        yAmplitude = Mathf.Clamp(yAmplitude + (extremeMomentFactor * 0.8f), MAX_MARGIN_MOVE_Y_WHEN_ATTACK * 0.2f, MAX_MARGIN_MOVE_Y_WHEN_ATTACK);

        Vector2 offset = new Vector2(
            Mathf.Cos(angleOffset) * xAmplitude,
            Mathf.Sin(angleOffset) * yAmplitude);

        Vector2 attackPosition = targetPos + offset;

        // Vérifier que la position d'attaque garde une distance minimale avec la cible
        Vector2 directionToAttackPos = attackPosition - targetPos;
        float currentDistanceFromTarget = directionToAttackPos.magnitude;

        if (currentDistanceFromTarget < MIN_DISTANCE_FROM_TARGET_WHEN_ATTACK)
        {
            // Si trop proche, étendre dans la même direction en gardant la distance minimale
            if (currentDistanceFromTarget > 0.001f)
            {
                attackPosition = targetPos + (directionToAttackPos.normalized * MIN_DISTANCE_FROM_TARGET_WHEN_ATTACK);
            }
            else
            {
                // Si trop proche du centre, utiliser un angle différent
                float fallbackAngle = DeterministicRandom(attackSeed + timeForPhase) * 360f * Mathf.Deg2Rad;
                attackPosition = targetPos + new Vector2(
                    Mathf.Cos(fallbackAngle) * MIN_DISTANCE_FROM_TARGET_WHEN_ATTACK,
                    Mathf.Sin(fallbackAngle) * MIN_DISTANCE_FROM_TARGET_WHEN_ATTACK
                );
            }
        }

        return attackPosition;
    }

    IEnumerator IEAutoMove()
    {
        yield return new WaitForSeconds(0.5f);

        while (isAutoMoving)
        {

            int tseed = TimeServer.GetTimeServerNow().GetLastTimestampRoundedFromDateTime(2) + Convert.ToInt32(CreatedAt.TimeOfDay.TotalSeconds) + (int)(initialPosition.x + initialPosition.y * 1000f + Seed + DBId);

            // Calculer la position actuelle du pet de manière déterministe
            Vector2 currentPosition = GetDeterministicCurrentPosition(tseed);
            Vector2 newDestination;

            // Déterminer si le pet est en combat ou non
            CharacterContainer playerTarget = GetPlayerTarget();
            if (playerTarget != null)
            {
                // EN COMBAT - Se déplace autour de sa cible                
                Vector2 targetPosition = playerTarget.transform.position;

                // Calculer une position d'attaque déterministe
                newDestination = GetDeterministicAttackPosition(targetPosition, tseed);

            }
            else
            {
                // HORS COMBAT 
                // Position cible commune décalée dans le temps pour éviter un mouvement groupé
                int tseedGroup = (tseed / 2) + 1;
                Vector2 commonTargetPos = GetDeterministicCurrentPosition(tseedGroup * 2);

                // Essayer jusqu'à 8 positions pour trouver un mouvement diagonal
                const int maxAttempts = 8;
                Vector2 candidatePosition = commonTargetPos; // Fallback par défaut
                bool foundDiagonalMove = false;

                for (int attempt = 0; attempt < maxAttempts; attempt++)
                {
                    int tryTseed = tseed + (attempt * 2000);

                    // Générer une position candidate
                    Vector2 candidateTarget = UtilsUnity.GeneratePositionRandomFrom(
                        commonTargetPos,
                        MAX_DISTANCE_FROM_CURRENT_POSITION * 0.8f,
                        MAX_DISTANCE_FROM_CURRENT_POSITION * 0.6f,
                        tryTseed
                    );

                    // Contraindre à max 3 unités du pet
                    if (Vector2.Distance(currentPosition, candidateTarget) > MAX_DISTANCE_FROM_CURRENT_POSITION)
                    {
                        Vector2 direction = (candidateTarget - currentPosition).normalized;
                        candidateTarget = currentPosition + (direction * MAX_DISTANCE_FROM_CURRENT_POSITION);
                    }

                    // Contraindre à max 8 unités de la position initiale
                    if (Vector2.Distance(initialPosition, candidateTarget) > MAX_DISTANCE_FROM_INITIAL_POSITION)
                    {
                        Vector2 direction = (candidateTarget - initialPosition).normalized;
                        candidateTarget = initialPosition + (direction * MAX_DISTANCE_FROM_INITIAL_POSITION);
                    }

                    // Calculer les limites de la carte
                    float minX = -CommonSettings.MAP_X_SIZE_FLOAT / 2 + MARGIN_PET_FLOAT_FROM_MAP_LIMITS;
                    float maxX = CommonSettings.MAP_X_SIZE_FLOAT / 2 - MARGIN_PET_FLOAT_FROM_MAP_LIMITS;
                    float minY = -CommonSettings.MAP_Y_SIZE_FLOAT / 2 + MARGIN_PET_FLOAT_FROM_MAP_LIMITS;
                    float maxY = CommonSettings.MAP_Y_SIZE_FLOAT / 2 - MARGIN_PET_FLOAT_FROM_MAP_LIMITS;

                    // Vérifier si on atteindrait les limites de la carte EN CONTOURNANT
                    float distLeft = currentPosition.x - minX;
                    float distRight = maxX - currentPosition.x;
                    float distDown = currentPosition.y - minY;
                    float distUp = maxY - currentPosition.y;
                    float contourDistance = 2f;

                    // On contourne si on s'approche d'une limite ET qu'on va vers cette limite
                    bool wouldHitBoundary =
                        (distLeft < contourDistance && candidateTarget.x < currentPosition.x) ||
                        (distRight < contourDistance && candidateTarget.x > currentPosition.x) ||
                        (distDown < contourDistance && candidateTarget.y < currentPosition.y) ||
                        (distUp < contourDistance && candidateTarget.y > currentPosition.y);

                    // Si la position ne contourne pas les limites ET que le mouvement est suffisant, c'est notre nouvelle destination
                    if (!wouldHitBoundary && Vector2.Distance(currentPosition, candidateTarget) >= MIN_DISTANCE_TO_MOVE)
                    {
                        candidatePosition = candidateTarget;
                        foundDiagonalMove = true;
                        break;
                    }
                }

                // Si aucune position diagonale trouvée après plusieurs tentatives, faire un mouvement alternatif
                if (!foundDiagonalMove)
                {
                    Vector2 toTarget = commonTargetPos - currentPosition;
                    if (toTarget.magnitude < MIN_DISTANCE_TO_MOVE)
                    {
                        // Créer un mouvement perpendiculaire
                        Vector2 perpendicular = new Vector2(-toTarget.y, toTarget.x).normalized;
                        candidatePosition = currentPosition + (perpendicular * MIN_DISTANCE_TO_MOVE);
                    }
                    else
                    {
                        candidatePosition = commonTargetPos;
                    }

                    // Contraindre la position fallback à max 8 unités de la position initiale
                    if (Vector2.Distance(initialPosition, candidatePosition) > MAX_DISTANCE_FROM_INITIAL_POSITION)
                    {
                        Vector2 direction = (candidatePosition - initialPosition).normalized;
                        candidatePosition = initialPosition + (direction * MAX_DISTANCE_FROM_INITIAL_POSITION);
                    }
                }

                newDestination = candidatePosition;
            }


            // S'assurer que la destination reste dans les limites de la carte
            newDestination = UtilsUnity.PositionBetween(newDestination,
            -CommonSettings.MAP_X_SIZE_FLOAT / 2 + MARGIN_PET_FLOAT_FROM_MAP_LIMITS,
            CommonSettings.MAP_X_SIZE_FLOAT / 2 - MARGIN_PET_FLOAT_FROM_MAP_LIMITS,
            -CommonSettings.MAP_Y_SIZE_FLOAT / 2 + MARGIN_PET_FLOAT_FROM_MAP_LIMITS,
            CommonSettings.MAP_Y_SIZE_FLOAT / 2 - MARGIN_PET_FLOAT_FROM_MAP_LIMITS);

            SetDestination(newDestination);
            yield return new WaitForSeconds(TIME_BETWEEN_NEW_MOVE_POSITION);
        }
    }

    #region Detector
    void OnTriggerEnter2D(Collider2D other)
    {
        // Ce trigger ne s'applique qu'aux Wild
        if (IsWild())
        {
            MagicBall mb = other.GetComponent<MagicBall>();
            if (mb != null)
            {
                if (!mb.IsPetOwner())
                {                          
                    if (this.DBId != mb.OwnerPetDBId)
                    {
                        if (IsDead() || isDisappearing)
                        {
                            mb.Disappears();
                            return;
                        }

                        GetComponentInChildren<Animator>().Play("RatononSkin_Touched");

                        if (owner == null)
                        {
                            // Exécuter l'animation de hurted
                            GetComponentInChildren<Animator>().SetBool("isHurted", true);
                            SimuleBlood();
                            PlayHitFlash();

                            if (mb.OwnerPlayername == Engine.GetAccount().playername)
                            {
                                IsAttackedByMePeriod = true;
                                if (coroutineShowPetInfoTemp != null)
                                    StopCoroutine(coroutineShowPetInfoTemp);                            
                                coroutineShowPetInfoTemp = IShowPanelPetInfoTemporarly();
                                StartCoroutine(coroutineShowPetInfoTemp);  

                                MagicBallHitResult hit = GameFormula.RollPlayerMagicBallHit(
                                    Engine.GetAccount().Level, GetLevel(), DBId, Seed, (int)CurrentHP, mb.OwnerPlayername);
                                SetPendingServerConfirmLife(CurrentHP - hit.Damage);
                                DisplayDamage(hit.Damage, hit.CritTier, hit.PopupScale);
                                CTSSendPetGotHit cts = new CTSSendPetGotHit();
                                cts.DbID = DBId;
                                cts.From = mb.OwnerPlayername;
                                Engine.Main.SendClass(cts);
                            }
                            mb.Disappears();
                            Debug.Log("OnTriggerEnter2D!!");
                        }                        
                    }            
                }
            }
        }
    }

    IEnumerator IShowPanelPetInfoTemporarly()
    {
        this.TryShowPanelPetInfo();
        yield return new WaitForSeconds(TIME_BEFORE_HIDE_PANEL_INFO);
        goPanelPetInfo.SetActive(false);
        IsAttackedByMePeriod = false;
    }

    void TryShowPanelPetInfo()
    {
        if (!IsDead())
        {
            goPanelPetInfo.SetActive(true);
        }
    }

    public void UnpinInterface()
    {
        isInterfacePinned = false;
        if (!IsAttackedByMePeriod) goPanelPetInfo.SetActive(false);
        HideActionButton();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Arrêter l'animation de hurted
        GetComponentInChildren<Animator>().SetBool("isHurted", false);
    }

    #endregion

    #region Pet Manager Interaction

    void OnMouseEnter()
    {      
        TryShowPanelPetInfo();      
    }

    void OnMouseOver()
    {
    }

    void OnMouseExit()
    {
        if (!isInterfacePinned && !IsAttackedByMePeriod)
        {
            goPanelPetInfo.SetActive(false);
        }
        if (!isInterfacePinned)
        {
            HideActionButton();
        }
    }

    void OnMouseUpAsButton()
    {
        HandleClickPetManager();
    }

    void TogglePanelPetManager()
    {              
    }

    /// <summary>
    /// Épingle ou désépingle l'interface du pet
    /// </summary>
    private void ToggleInterface()
    {
        isInterfacePinned = !isInterfacePinned;
        if (isInterfacePinned)
        {
            TryShowPanelPetInfo();
        }
        else
        {
            if (!IsAttackedByMePeriod) goPanelPetInfo.SetActive(false);
            HideActionButton();
        }
    }

    #endregion


    void SimuleBlood()
    {        
        particleBlood.Play();        
    }

    internal void ForceDisappears()
    {
        if (isDisappearing) return; // Éviter les déclenchements multiples

        isDisappearing = true;
        lastDeathPositions[DBId] = transform.position;
        goPanelPetInfo.SetActive(false);
        IsAttackedByMePeriod = false;
        isInterfacePinned = false;
        HideActionButton();

        // Désactiver le collider pour que les balles ne touchent plus le pet en cours de mort
        Collider2D col = GetComponent<Collider2D>();
        if (col != null) col.enabled = false;

        StartCoroutine(IAnimDisappears());
    }

    IEnumerator IAnimDisappears()
    {
        // --- Particules de mort + shake ---
        SimuleBlood();
        StartShaking();

        // --- Scale punch : gonfle ---
        LeanTween.scale(this.gameObject, new Vector2(1.25f, 1.25f), DEATH_ANIM_POP_DURATION);
        yield return new WaitForSeconds(DEATH_ANIM_POP_DURATION);

        // --- Rétrécit jusqu'à disparaître ---
        LeanTween.scale(this.gameObject, Vector3.zero, DEATH_ANIM_SHRINK_DURATION);
        yield return new WaitForSeconds(DEATH_ANIM_SHRINK_DURATION);

        Destroy(this.gameObject);
    }

    public void ThrowBallAnim(STCPetAttackAction stc)
    {
        if (IsDead() || isDisappearing)
        {
            return;
        }

        // Résoudre les positions par id (séquentiel) avec repli sur position capturée
        GameObject cible = null;
        if (stc.TargetPlayername != null)
        {
            CharacterContainer player = CharacterContainer.Find(stc.TargetPlayername);
            cible = player ? player.gameObject : null;
        }
        if (cible == null)
        {
            PetContainer petTarget = PetContainer.Find(stc.TargetPetDbId);
            cible = petTarget ? petTarget.gameObject : null;
        }

        if (cible)
        {
            Vector2 direction = ((Vector2)cible.transform.position - new Vector2(transform.position.x, transform.position.y)).normalized;
            PlayThrowLunge(direction);
            StartCoroutine(IEThrowBall(transform.position.x, transform.position.y, 0f, !IsLeftSide(), direction.x, direction.y));
        }
    }

    IEnumerator IEThrowBall(float posX, float posY, float delay, bool isFacingRight, float dirX, float dirY)
    {
        yield return new WaitForSeconds(delay);

        GameObject goMagicBall = Instantiate(RessourcesManager.Main.MagicBallPrefab);
        goMagicBall.GetComponent<MagicBall>().ThrowRightSide(isFacingRight, new Vector2(posX, posY), new Vector2(dirX, dirY));
        goMagicBall.GetComponent<MagicBall>().SetPetOwner(DBId);
    }

    internal static PetContainer Instantiate(STCSendInfoRoom_WildPets pet)
    {
        PetContainer existingPet = PetContainer.Find(pet.IdDb);

        GameObject go = existingPet ? existingPet.gameObject : Instantiate(RessourcesManager.Main.PetContainerPrefab);
        go.GetComponent<PetContainer>().Setup(pet);
        return go.GetComponent<PetContainer>();
    }

    internal void Setup(STCSendInfoRoom_WildPets pet)
    {
        Seed = pet.Seed;
        CreatedAt = pet.CreatedAt;
        petData = pet;
        foodItems = new List<GdbCharacterInventoryItem>(pet.FavFoodItems);

        SetDBId(pet.IdDb);
        SetInitialPosition(new Vector2(pet.InitialX, pet.InitialY));
        SetXPAndAutoCalculateLifeAndLevel(pet.XP);
        this.GetComponentInChildren<SkinManager>().SetColorsFromString(pet.SkinSettings);
        SetActualServerConfirmedLife(pet.CurrentHP);
        this.StartAutoMoving();
    }

    

    public bool IsDead()
    {          
        if (CurrentHP <= 0)
        {            
            return true;
        }
        return false;
    }

    void SetMaxLife(int maxLife, float currentHP = -1)
    {
        this.MaxLife = maxLife;
        if (currentHP >= 0)
        {
            this.SetPendingServerConfirmLife(currentHP);
        } 
    }

    /// <summary>
    /// SET the CONFIRMED server life from map refresh
    /// </summary>   
    public void SetActualServerConfirmedLife(float hP)
    {
        this.CurrentHP = hP;
        // Bare red + ghost verte alignées sur le serveur : pas de redescente, plus d'animation ghost, plus de shake.
        this.goLifeBar.GetComponentInChildren<Image>().fillAmount = hP / MaxLife;
        this.goGhostLifeBar.GetComponentInChildren<Image>().fillAmount = hP / MaxLife;
        this.GhostHP = hP; // the ghost bar's next animation starts from here
        this.goLifeText.GetComponentInChildren<Text>().text = hP.ToString() + " / " + MaxLife.ToString();

        if (this.CurrentHP > 0)
        {
            StopShaking();
            if (!this.isAutoMoving && !isDisappearing)
                this.StartAutoMoving();

        }
        else if (this.CurrentHP <= 0)
        {
            StartShaking(); 
        }
    }

    /// <summary>
    /// SET the PENDING server life BEFORE refresh it
    /// </summary>   
    public void SetPendingServerConfirmLife(float hP)
    {    
        this.CurrentHP = hP;
        // Bare red : update immédiat à la valeur attendue pour feedback visuel instantané
        this.goLifeBar.GetComponentInChildren<Image>().fillAmount = hP / MaxLife;

        // GhostBar : animation descendante vers la valeur prédite (visuel uniquement, jamais source de vérité)
        if (coroutineAnimateGhostLifeBar != null)
        {
            StopCoroutine(coroutineAnimateGhostLifeBar);
        }
        coroutineAnimateGhostLifeBar = IEAnimateGhostLifeBarToTarget(hP);
        StartCoroutine(coroutineAnimateGhostLifeBar);

        // Gestion des états spéciaux (mort)
        if (this.CurrentHP <= 0)
        {
            goPanelPetInfo.SetActive(false);
            isAutoMoving = false;
            StartShaking(); // Commencer à vibrer si mort
            return;
        }
        else if(this.CurrentHP > 0)
        {
            StopShaking(); // Arrêter de vibrer si le pet n'est pas mort
        }
    }    

    public void SetGhostHP(float predictedHP)
    {
        this.GhostHP = Mathf.Clamp(predictedHP, 0, MaxLife);
        float ratio = this.GhostHP / MaxLife;
        SetServerConfirmedLifeBar(ratio);
    }

    internal void SetCurrentPlayernameTarget(string currentPlayernamePetTarget)
    {        
        // Si le pet cible quelqu'un et que l'interface est épinglée, la désépingler
        if (currentPlayernamePetTarget != null && isInterfacePinned)
        {
            UnpinInterface();
        }
        this.CurrentPlayernameTarget = currentPlayernamePetTarget;
    }



    internal void DisplayDamage(float HPDamage, int critTier = 0, float popupScale = 0f)
    {
        var go = Instantiate(RessourcesManager.Main.UICanvasHPDamage);
        go.GetComponentInChildren<UICanvasHPDamage>().Setup(this.transform.position, HPDamage, critTier, popupScale);
        AudioManager.Instance.PlaySfx(EnumSfx.DAMAGE_MONSTER);
    }

    void PlayHitFlash()
    {
        if (coroutineHitFlash != null)
        {
            StopCoroutine(coroutineHitFlash);
            RestoreHitFlashColors();
        }
        coroutineHitFlash = StartCoroutine(IEHitFlash());
    }

    IEnumerator IEHitFlash()
    {
        hitFlashRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        hitFlashOriginalColors = new Color[hitFlashRenderers.Length];

        Color flashPremultiplied = new Color(1.4f, 1.4f, 1.4f, 1f);
        for (int i = 0; i < hitFlashRenderers.Length; i++)
        {
            hitFlashOriginalColors[i] = hitFlashRenderers[i].color;
            if (hitFlashRenderers[i].sortingLayerName != CommonSettings.LAYER_BEHIND_PLAYERS)
                hitFlashRenderers[i].color = new Color(flashPremultiplied.r, flashPremultiplied.g, flashPremultiplied.b, hitFlashOriginalColors[i].a);
        }

        yield return new WaitForSeconds(HIT_FLASH_DURATION);

        RestoreHitFlashColors();
        coroutineHitFlash = null;
    }

    void RestoreHitFlashColors()
    {
        if (hitFlashRenderers == null || hitFlashOriginalColors == null)
        {
            return;
        }

        for (int i = 0; i < hitFlashRenderers.Length; i++)
        {
            if (hitFlashRenderers[i] != null)
            {
                hitFlashRenderers[i].color = hitFlashOriginalColors[i];
            }
        }

        hitFlashRenderers = null;
        hitFlashOriginalColors = null;
    }

    void PlayThrowLunge(Vector2 direction)
    {
        if (isDisappearing || isShaking)
        {
            return;
        }

        if (coroutineThrowLunge != null)
        {
            StopCoroutine(coroutineThrowLunge);
            RestoreThrowLungeVisuals();
        }

        coroutineThrowLunge = StartCoroutine(IEThrowLunge(direction));
    }

    IEnumerator IEThrowLunge(Vector2 direction)
    {
        if (skinManager == null)
        {
            skinManager = GetComponentInChildren<SkinManager>();
        }

        throwLungeSkin = skinManager != null ? skinManager.transform : null;
        if (throwLungeSkin == null)
        {
            yield break;
        }

        throwLungeSkinOrigin = throwLungeSkin.localPosition;

        Vector2 lungeDir = direction;
        if (lungeDir.sqrMagnitude < 0.01f)
        {
            lungeDir = IsLeftSide() ? Vector2.left : Vector2.right;
        }
        lungeDir.Normalize();

        throwLungeSkin.localPosition = throwLungeSkinOrigin + (Vector3)(lungeDir * THROW_LUNGE_DISTANCE);

        yield return new WaitForSeconds(THROW_LUNGE_HOLD);

        if (throwLungeSkin != null)
        {
            LeanTween.moveLocal(throwLungeSkin.gameObject, throwLungeSkinOrigin, THROW_LUNGE_RETURN);
        }

        yield return new WaitForSeconds(THROW_LUNGE_RETURN);

        RestoreThrowLungeVisuals();
        coroutineThrowLunge = null;
    }

    void RestoreThrowLungeVisuals()
    {
        if (throwLungeSkin != null)
        {
            LeanTween.cancel(throwLungeSkin.gameObject);
            throwLungeSkin.localPosition = throwLungeSkinOrigin;
        }

        throwLungeSkin = null;
    }

    private bool IsInCombat()
    {
        // Le pet est en combat s'il a une cible
        return CurrentPlayernameTarget != null;
    }

    private void ShowActionButton()
    {
        // Supprimé : les actions sont gérées par le nouveau système de panneau
    }

    private void HideActionButton()
    {
        if (actionButton != null)
        {
            actionButton.HideDelete();
            actionButton = null;
        }
    }

    /// <summary>
    /// Ouvre ou ferme le panneau de gestion de ce pet
    /// </summary>
    /// <returns>True si le panneau s'est ouvert, False s'il s'est fermé</returns>
    private bool OnClickPetManager()
    {
        if (!PanelPetManager.Instance.IsHidden())
        {
            PanelPetManager.Instance.Hide();
            return false;
        }
        PanelPetManager.Instance.ShowWithPet(this);
        return true;
    }

    private bool HandleClickPetManager()
    {
        return OnClickPetManager();
    }

    #region Getter

    public int GetLevel()
    {
        return level;
    }

    #endregion

    #region Server

    internal void ApplyFeedServer(STCFeedPet sData)
    {
        petData.FriendlyPercentage = sData.friendlyPercentage;
        petData.FavFoodItems = sData.favFoodItems;
        foodItems = new List<GdbCharacterInventoryItem>(sData.favFoodItems);
        PanelPetManager.Instance?.Refresh();
    }


    #endregion

}
