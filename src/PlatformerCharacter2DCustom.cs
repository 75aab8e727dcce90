using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

public class PlatformerCharacter2DCustom : MonoBehaviour
{
	[SerializeField] private float m_MaxSpeed = 10f;                    // The fastest the player can travel in the x axis.
	[SerializeField] private float m_JumpForce = 400f;                  // Amount of force added when the player jumps.
	[Range(0, 1)][SerializeField] private float m_CrouchSpeed = .36f;	// Amount of maxSpeed applied to crouching movement. 1 = 100%
	[SerializeField] private bool m_AirControl = false;                 // Whether or not a player can steer while jumping;
	[SerializeField] private LayerMask m_WhatIsGround;                  // A mask determining what is ground to the character
	
	public bool IsGrounded;            // Whether or not the player is grounded.
	public bool IsHittingLeft;
	public bool IsHittingRight;
	public bool IsFacingRight = true;  // For determining which way the player is currently facing.
	public bool IsRunning;
	public bool IsUserWantPassBelow;
	public bool IsSwimming;
	public bool IsEnteringWater;
	public bool IsInJail;
	public bool WasInJail;
	public bool IsSitting;
	public bool IsSleeping;
	
	public AudioSource audioSourceMovement;
	public AudioSource audioSourceEmotion;
	
	private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.
	const float k_GroundedRadius = .2f; // Radius of the overlap circle to determine if grounded
	private Transform m_CeilingCheck;   // A position marking where to check for ceilings
	const float k_CeilingRadius = .01f; // Radius of the overlap circle to determine if the player can stand up
	private Animator m_Anim;            // Reference to the player's animator component.
	private Rigidbody2D m_Rigidbody2D;
	
	[SerializeField]private bool isOnSlope = false;
	private float slopeAngle = 0f;
	private Vector2 slopeNormalPerp; // Perpendicular to the slope normal

	public float slopeFriction = 0.5f;
	
	private float enteringWaterTimer = 0f;
	private const float ENTERING_WATER_BLOCK_JUMP_TIME = 0.2f;
	
	// Variables pour la pression simulée de la touche bas
	private float passBelowTimer = 0f;
	private const float PASS_BELOW_MIN_TIME_PRESSED_SIMULATION = 0.2f;
	private bool previousIsUserWantPassBelow = false;
	private bool simulatedIsUserWantPassBelow = false;
	
	private float lastJumpSoundTime = -1f;
	private const float JUMP_SOUND_COOLDOWN = 0.25f;
	private bool wasInWaterPreviousFixedUpdate = false;
	
	private Vector2 previousVelocity = Vector2.zero;
	private Vector2 previousPosition = Vector2.zero;

	public Vector2 customForce = Vector2.zero;
	
	// Variables pour la gestion du glissement
	private bool isMovingByHisOwn = false;
	private bool isPhysicsDisabled = false;
	private RigidbodyType2D savedBodyType;

	private bool wasGrounded;
	private SkinManager skinManager;

	public void PlayThrowBall()
	{
		m_Anim.Play("ThrowBall");
	}
	
	private void Awake()
	{
		// Setting up references.
		m_GroundCheck = transform.Find("GroundCheck");
		m_CeilingCheck = transform.Find("CeilingCheck");
		m_Anim = GetComponentInChildren<Animator>();
		m_Rigidbody2D = GetComponent<Rigidbody2D>();
	}

	public float GetSpeed()
	{
		return m_MaxSpeed;
	}

	public void SetSpeed(float speed)
	{
		m_MaxSpeed = speed;
	}

	private void FixedUpdate()
	{
		ChangeLayerPassoverIfNeeded();
		
		IsGrounded = false;
		IsHittingLeft = false;
		IsHittingRight = false;
		IsSwimming = false;
		IsInJail = false;
		// The zones act for the account on its own character only; the others' follow the server's messages.
		CharacterContainer characterContainer = GetComponent<CharacterContainer>();
		bool isMine = characterContainer != null && characterContainer.IsMine();

		// The Collider2D component created when assigning a polygon Collider2D on a sprite can return multiple results. Unless you're
		// manually creating your own collider polygons, you should be able to assume that the first result is the one you're looking for.
		Collider2D[] overlap = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround);
		bool isInWater = false;
		for (int i = 0; i < overlap.Length; i++)
		{
			if (overlap[i].gameObject != gameObject)
			{
				IsGrounded = true;
			}

			if (overlap[i].bounciness > 1)
			{
				m_Rigidbody2D.linearVelocity = Vector2.up * 15f;
			}

			if (overlap[i].tag == "Water")
			{
				isInWater = true;
				IsSwimming = true;
			}

			if (overlap[i].tag == "PaintBucket")
			{
				BucketPrefab bucketPrefab = overlap[i].gameObject.GetComponentInParent<BucketPrefab>();
				if (bucketPrefab && isMine)
				{
					Engine.Main.SendClass(new CTSApplyEffect()
					{
						Username = Engine.GetAccount().playername,
						characterEffect = new CharacterEffect()
						{
							EffectType = ApplyEffectType.SET_COLOR, stringValue =bucketPrefab.color.colorToHtmlCode()
						}
					});
				}
			}
			
			if (overlap[i].tag == "Jail")
			{
				IsInJail = true;
				
				if (WasInJail == false && isMine)
				{
					CanvasInterface.Instance.panelSpecialMapInfo.DisplayJail();
				}
			}
		}

		if (isInWater == true && wasInWaterPreviousFixedUpdate == false && isMine)
		{
			IsEnteringWater = true;
			enteringWaterTimer = ENTERING_WATER_BLOCK_JUMP_TIME;
			if (Engine.GetAccount().Effects.Count > 0)
			{
				Engine.Main.SendClass(new CTSApplyEffect()
				{
					Username = Engine.GetAccount().playername,
					characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_RESET }
				});
			}
			
			Engine.Main.SendClass(new CTSCharacterEnterWater()
			{
				username = Engine.GetAccount().playername
			});
			
			bool loop = false;
			bool force = false;
			
			AudioManager.Instance.PlaySfx(EnumSfx.ENTER_WATER, loop, force);

			var bucket = Engine.GetAccount().ItemsInventory.Find(item => item.sprite_id == (int)EnumRessourcesSpriteId.BUCKET_EMPTY);

			if (bucket != null)
			{
				int quantity = bucket.quantity; // read before the removal, which may empty this entry
				Engine.GetAccount().RemoveInventoryItemFrontendOnly(EnumRessourcesSpriteId.BUCKET_EMPTY, quantity);
				Engine.GetAccount().AddInventoryResourceItemFrontendOnly(new SkChestGain[]
				{
					new SkChestGain()
					{ Type = "resource", Value = ((int)EnumRessourcesSpriteId.BUCKET_FULL).ToString(), Quantity = quantity }
				});

				AudioManager.Instance.PlaySfx(EnumSfx.WATER_SPLASH, loop, force);

			}
		}

		// Décompte du timer d'entrée dans l'eau (quelque soit le state)
		if (IsEnteringWater)
		{
			enteringWaterTimer -= Time.fixedDeltaTime;
			if (enteringWaterTimer <= 0f)
			{
				IsEnteringWater = false;
			}
		}

		wasInWaterPreviousFixedUpdate = isInWater;

		if (WasInJail == true && IsInJail == false && isMine)
		{
			CanvasInterface.Instance.panelSpecialMapInfo.StopJail();
		}
		
		WasInJail = IsInJail;

		float distance = 0.5f;
		Vector2 position = transform.position;
		RaycastHit2D hit;
		hit = Physics2D.Raycast(position, -Vector2.up, distance, m_WhatIsGround);

		int layerCollisionColor = 17;
		
		hit = Physics2D.Raycast(position, -Vector2.right, distance, m_WhatIsGround);
		if (hit.collider != null)
		{
			if (hit.transform.gameObject.layer == layerCollisionColor)
			{
				
				IsHittingLeft = true;
			}
		}
	
		
		hit = Physics2D.Raycast(position, Vector2.right, distance, m_WhatIsGround);
		if (hit.collider != null)
		{
			Debug.Log("HitRight ");
			Debug.Log(hit.collider.tag);
			Debug.Log(hit.transform.gameObject.layer);
			Debug.Log(hit.transform.gameObject.tag);
			
			if (hit.transform.gameObject.layer == layerCollisionColor)
			{
				IsHittingRight = true;
			}
		}

		m_Anim.SetBool("Ground", IsGrounded);
		m_Anim.SetBool("isSwimming", IsSwimming);

		m_Anim.SetFloat("vSpeed", m_Rigidbody2D.linearVelocity.y);

		DetectSlope();
		
		// GESTION DE LA PRÉVENTION DU GLISSEMENT
		ManagePhysicsForSlidingPrevention();
        
		// Réinitialiser le flag isMovingByHisOwn à la fin de chaque cycle
		isMovingByHisOwn = false;
    }
    
    private void DetectSlope()
    {
        isOnSlope = false;
        slopeAngle = 0f;
        
        if (IsGrounded)
        {
            // Cast un rayon vers le bas pour détecter le sol
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 1.2f, m_WhatIsGround);
            if (hit.collider != null)
            {
                // Calculer l'angle de la pente
                slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                
                // Si l'angle est suffisant, on considère qu'on est sur une pente
                if (slopeAngle > 0.5f && slopeAngle < 89f)
                {
                    isOnSlope = true;
                    // Calculer la direction perpendiculaire à la normale de la pente
                    slopeNormalPerp = new Vector2(hit.normal.y, -hit.normal.x);
                    
                    // Petit hack pour éviter les tremblements sur les pentes
                    if (Mathf.Abs(m_Rigidbody2D.linearVelocity.x) < 0.2f && Mathf.Abs(m_Rigidbody2D.linearVelocity.y) < 0.2f)
                        m_Rigidbody2D.linearVelocity = Vector2.zero;
                }
            }
        }
    }

	private float DetectSlopeAhead(float directionX)
	{
		// Seulement si on bouge et si on est au sol
		if (Mathf.Abs(directionX) < 0.01f || !IsGrounded)
			return 0f;
    
		// Détection plus longue et plus précise
		float rayLength = 0.4f; // Plus long pour une meilleure anticipation
		Vector2 rayStart = new Vector2(transform.position.x, transform.position.y - 0.3f);
		Vector2 direction = directionX > 0 ? Vector2.right : Vector2.left;
    
		RaycastHit2D hit = Physics2D.Raycast(rayStart, direction, rayLength, m_WhatIsGround);
    
		if (hit.collider != null)
		{
			float normalAngle = Vector2.Angle(hit.normal, Vector2.up);
			// Étendre la plage d'angles pour les cavaliers
			if (normalAngle > 1f && normalAngle < 70f)
			{
				float slopeBoost = Mathf.Tan(normalAngle * Mathf.Deg2Rad) * Mathf.Abs(directionX) * m_MaxSpeed;
				// Réduction objective pour pentes raides
				float slopeMultiplier = 1f;
				if (normalAngle > 45f)
				{
					slopeMultiplier = 0.33f; // Réduction pour les pentes raides
				}
				else if (normalAngle > 25f)
				{
					// Réduction progressive entre 25° et 45°
					slopeMultiplier = Mathf.Lerp(1f, 0.33f, (normalAngle - 25f) / 20f);
				}
				return slopeBoost * slopeMultiplier;
			}
		}
    
		return 0f;
	}


	public void Move(float directionMovingX, bool IsUserWantCrouch, bool IsUserWantJump, bool attacking, bool isUserWantMove, bool isUserWantPassBelow)
	{
		customForce.x /= 1.2f;
		
		IsUserWantPassBelow = isUserWantPassBelow;
		
		if (IsUserWantPassBelow == true && previousIsUserWantPassBelow == false)
		{
			passBelowTimer = PASS_BELOW_MIN_TIME_PRESSED_SIMULATION;
			simulatedIsUserWantPassBelow = true;
		}

		if (passBelowTimer > 0f)
		{
			passBelowTimer -= Time.fixedDeltaTime;
			if (passBelowTimer <= 0f)
			{
				passBelowTimer = 0f;
				simulatedIsUserWantPassBelow = IsUserWantPassBelow;
			}
			else
			{
				simulatedIsUserWantPassBelow = true;
			}
		}
		else
		{
			simulatedIsUserWantPassBelow = IsUserWantPassBelow;
		}

		previousIsUserWantPassBelow = IsUserWantPassBelow;
		
		// If crouching, check to see if the character can stand up
		if (!IsUserWantCrouch && m_Anim.GetBool("Crouch"))
		{
			// If the character has a ceiling preventing them from standing up, keep them crouching
			if (Physics2D.OverlapCircle(m_CeilingCheck.position, k_CeilingRadius, m_WhatIsGround))
			{
				IsUserWantCrouch = true;
			}
		}
		
		if (IsUserWantJump || IsUserWantCrouch || isUserWantMove || simulatedIsUserWantPassBelow)
		{
			isMovingByHisOwn = true;
			GetComponent<CharacterContainer>().FallAsleep(false);
			
			// Réactiver la physique si elle était désactivée
			if (isPhysicsDisabled)
			{
				ReEnablePhysics();
			}
		}

		m_Anim.SetBool("Crouch", IsUserWantCrouch);
		
		if (IsUserWantJump || IsUserWantCrouch || isUserWantMove || simulatedIsUserWantPassBelow)
		{
			SetIsSitting(false);
		}

		if (IsGrounded || m_AirControl)
		{
			// Reduce the speed if crouching by the crouchSpeed multiplier
			directionMovingX = (IsUserWantCrouch ? directionMovingX*m_CrouchSpeed : directionMovingX);
			
			// Stop moving if hitting a side.
			if (IsHittingRight && directionMovingX > 0 || IsHittingLeft && directionMovingX < 0)
			{
				directionMovingX = 0f;
			}

			// The Speed animator parameter is set to the absolute value of the horizontal input.
			m_Anim.SetFloat("Speed", Mathf.Abs(directionMovingX));

			if(Mathf.Abs(directionMovingX) > 0)
			{
				IsRunning = true;
			}
			else
			{
				IsRunning = false;
			}

			// Gérer la montée de pente
			float slopeBoost = 0f;

			if (IsGrounded && !IsUserWantJump)
			{
				slopeBoost = DetectSlopeAhead(directionMovingX);
			}
			
			// The Rigidbody2D.velocity component of the character's Rigidbody2D.
			// Le boost de pente est la vitesse verticale de la montée : elle la remplace si elle est plus grande, sans s'y ajouter à chaque appel
			m_Rigidbody2D.linearVelocity = new Vector2(directionMovingX * m_MaxSpeed + customForce.x, slopeBoost > 0f ? Mathf.Max(m_Rigidbody2D.linearVelocity.y, slopeBoost) : m_Rigidbody2D.linearVelocity.y);

			// If the input is moving the player right and the player is facing left...
			if (directionMovingX > 0 && !IsFacingRight)
			{
				// ... flip the player.
				Flip();
			}
			// Otherwise if the input is moving the player left and the player is facing right...
			else if (directionMovingX < 0 && IsFacingRight)
			{
				// ... flip the player.
				Flip();
			}
		}
		

		// If the player should jump...
		if (IsGrounded && IsUserWantJump && m_Anim.GetBool("Ground"))
		{
			if(IsEnteringWater == false && IsSwimming == false && Time.time >= lastJumpSoundTime + JUMP_SOUND_COOLDOWN)
			{
				AudioManager.Instance.PlaySfx(EnumSfx.CHARACTER_JUMP);
				lastJumpSoundTime = Time.time;
			}
			
			// Add a vertical force to the player.
			IsGrounded = false;
			m_Anim.SetBool("Ground", false);
			
			float jumpForce = IsSwimming ? 300f : m_JumpForce;
			
			float jumpVelocity = jumpForce / m_Rigidbody2D.mass * 0.02f;
			Vector2 velocity = m_Rigidbody2D.linearVelocity;
			velocity.y = jumpVelocity;
			m_Rigidbody2D.linearVelocity = velocity;
		}
	}
	
	public void SetIsSitting(bool isSitting = true)
	{
		IsSitting = isSitting;
		m_Anim.SetBool("isSitting", IsSitting);
	}

	public void SetIsSleeping(bool isSleeping = true)
	{
		IsSleeping = isSleeping;
		m_Anim.SetBool("isSleeping", isSleeping);
	}

	public void Update()
	{
		if (previousVelocity.y > 0 && m_Rigidbody2D.linearVelocity.y < 0 && !IsGrounded)
		{
			GetComponent<CharacterContainer>().SendPosition();
			GetComponent<CharacterContainer>().AddSnapshotSequencePositionToQueue();
		}
		else if (!wasGrounded && IsGrounded)
		{
			GetComponent<CharacterContainer>().SendPosition();
			GetComponent<CharacterContainer>().AddSnapshotSequencePositionToQueue();
		}

		// shadow
		GetComponent<CharacterContainer>().enableShadow(IsGrounded);

		previousVelocity = m_Rigidbody2D.linearVelocity;
		previousPosition = transform.position;
		wasGrounded = IsGrounded;
	}


	public void Flip()
	{
		// Switch the way the player is labelled as facing.
		GetComponent<CharacterContainer>().UpdateSide(!IsFacingRight);
	}
	
	private void ChangeLayerPassoverIfNeeded()
	{
		if (m_Rigidbody2D.linearVelocity.y > 0 || (simulatedIsUserWantPassBelow && IsGrounded))
		{
			gameObject.layer = (int)LayerManager.SpecialLayers.Passover;
			
			// Vérifier juste si on passe en dessous d'une plateforme (collision directe)
			if (simulatedIsUserWantPassBelow && IsGrounded)
			{
				// Vérifier si on est actuellement au sol d'une plateforme et qu'on veut passer en dessous
				bool wantPassBelowPlatform = false;
				
				// On vérifie si on est au niveau de la ground check normale (pas du passover)
				Collider2D[] groundOverlap = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround);
				foreach (Collider2D col in groundOverlap)
				{
					if (col.gameObject != gameObject && col.gameObject.layer == (int)LayerManager.SpecialLayers.Passover)
					{
						wantPassBelowPlatform = true;
						break;
					}
				}
				
				// Sinon, on vérifie s'il y a du vide en dessous
				if (!wantPassBelowPlatform)
				{
					float verificationDistance = 0.6f;
					RaycastHit2D verificationHit = Physics2D.Raycast(transform.position, Vector2.down, 
						verificationDistance, m_WhatIsGround);
					
					// S’il n’y a rien en dessous ou si c’est le calque Passover, on peut passer
					if (verificationHit.collider == null || verificationHit.collider.gameObject.layer == (int)LayerManager.SpecialLayers.Passover)
					{
						wantPassBelowPlatform = true;
					}
				}
				
				if (wantPassBelowPlatform)
				{
					Vector2 velocity = m_Rigidbody2D.linearVelocity;
					velocity.y = -5f;
					m_Rigidbody2D.linearVelocity = velocity;
				}
			}
		}
		else
		{
			gameObject.layer = (int)LayerManager.SpecialLayers.Default;
		}
	}
	
	/// <summary>
	/// Gère la désactivation/réactivation de la physique pour empêcher le glissement
	/// </summary>
	private void ManagePhysicsForSlidingPrevention()
	{
		CharacterContainer characterContainer = GetComponent<CharacterContainer>();
		
		// Vérifier que c'est notre personnage
		if (characterContainer == null || !characterContainer.IsMine())
			return;

		// Conditions pour désactiver la physique :
		// - Au sol
		// - Pas d'action de mouvement 
		// - Personnage sur terrain plat (pas en dessous d’une autre plateforme)
		// - Vitesse très faible (presque immobile)
		bool shouldDisablePhysics = 
			IsGrounded && 
			IsOnGroundBelowAndNotTouchingRoof() &&
			!isMovingByHisOwn && 
			Mathf.Abs(m_Rigidbody2D.linearVelocity.x) < 0.1f && 
			Mathf.Abs(m_Rigidbody2D.linearVelocity.y) < 0.1f;

		if (shouldDisablePhysics && !isPhysicsDisabled)
		{
			DisablePhysics();
		}
		else if (!shouldDisablePhysics && isPhysicsDisabled)
		{
			ReEnablePhysics();
		}
	}

	/// <summary>
	/// Désactive la physique temporairement pour éviter le mode dynamique indésirable
	/// </summary>
	private void DisablePhysics()
	{
		// Seulement si on est en mode dynamique (pas en collision avec un autre joueur)
		if (m_Rigidbody2D.bodyType == RigidbodyType2D.Dynamic)
		{
			savedBodyType = RigidbodyType2D.Dynamic;
			m_Rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
			m_Rigidbody2D.linearVelocity = Vector2.zero;
			isPhysicsDisabled = true;
		}
	}

	/// <summary>
	/// Réactive la physique normalement
	/// </summary>
	public void ReEnablePhysics()
	{
		if (isPhysicsDisabled)
		{
			if (m_Rigidbody2D.bodyType == RigidbodyType2D.Kinematic)
			{
				m_Rigidbody2D.bodyType = savedBodyType;
			}
			isPhysicsDisabled = false;
		}
	}

	/// <summary>
	/// Force la réactivation immédiate de la physique (utile pour les collisions)
	/// </summary>
	public void ForceReEnablePhysics()
	{
		if (isPhysicsDisabled)
		{
			ReEnablePhysics();
		}
	}

	// Méthode ultra-simple qui ne gère que le cas de base
	public bool IsOnGroundBelowAndNotTouchingRoof()
	{
		if (m_GroundCheck == null || m_CeilingCheck == null)
			return false;

		float deltaX = 0.3f;
		float angleVisionY = 0f;

		int spawnerLayer = (int)LayerManager.SpecialLayers.Spawner;
		LayerMask filteredWhatIsGround = m_WhatIsGround & ~(1 << spawnerLayer);

		Vector2 position = transform.position;

		string[] tagIgnoreCheckForWallOnTest = { TagManager.Tags.Water.ToString(), TagManager.Tags.JumpUpAllowed.ToString(), TagManager.Tags.PaintBucket.ToString() };

		// if is touching wall somewhere return false
		Vector2 topLeft = new Vector2(position.x - deltaX, position.y + angleVisionY);
		RaycastHit2D hitTopLeft = Physics2D.Raycast(topLeft, Vector2.up, 0.4f, filteredWhatIsGround);
		if (hitTopLeft.collider != null && hitTopLeft.collider.gameObject != gameObject && !Array.Exists(tagIgnoreCheckForWallOnTest, tag => tag == hitTopLeft.collider.tag))
		{
			return false;
		}

		Vector2 topRight = new Vector2(position.x + deltaX, position.y + angleVisionY);
		RaycastHit2D hitTopRight = Physics2D.Raycast(topRight, Vector2.up, 0.4f, filteredWhatIsGround);
		if (hitTopRight.collider != null && hitTopRight.collider.gameObject != gameObject && !Array.Exists(tagIgnoreCheckForWallOnTest, tag => tag == hitTopRight.collider.tag))
		{
			return false;
		}

		bool foundGround = false;
		int numRays = 9;
		float rayLength = 0.5f;

		for (int i = 0; i < numRays; i++)
		{
			float t = numRays > 1 ? i / (float)(numRays - 1) : 0f;
			float offsetX = Mathf.Lerp(-deltaX, deltaX, t);

			Vector2 rayStart = new Vector2(position.x + offsetX, position.y - angleVisionY);

			RaycastHit2D hit = Physics2D.Raycast(rayStart, Vector2.down, rayLength, m_WhatIsGround);

			if (hit.collider != null)
			{
				if (hit.collider.gameObject != gameObject)
				{
					foundGround = true;
					break;
				}
			}
		}

		return foundGround;
	}
}
