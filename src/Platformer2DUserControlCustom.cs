/*
 * Turns keyboard, mouse and on-screen canvas input into character actions. Update latches a jump
 * request and handles ball throws, and FixedUpdate reads movement and passes everything to Move on
 * the PlatformerCharacter2DCustom on the same object. The jump flag is shared between the two
 * loops: Update sets it only while it is clear, and FixedUpdate clears it after Move, so a press
 * seen in Update reaches one physics step. Each IsUserWant query returns false while an interface
 * input field is busy.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(PlatformerCharacter2DCustom))]
public class Platformer2DUserControlCustom : MonoBehaviour
{
	private PlatformerCharacter2DCustom m_Character;
	/// <summary>
	/// Milliseconds since DateTime's epoch, set at construction and after each accepted jump;
	/// Update needs more than 50 ms since this value before reading jump input again.
	/// </summary>
	public long lastJumpTime = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond); //Timestamp
	private bool m_Jump;
	private bool m_Attacking;
	public AudioSource audioSourceEmotion;

	/// <summary>
	/// Starts at DateTime's default value, so the first on-screen throw is never held back by the
	/// interval.
	/// </summary>
	private DateTime lastThrowingBallTime;
	[SerializeField] private float slopeForce;
	[SerializeField] private float slopeForceRayLength;
	
	[SerializeField] private float characterHeight;
	private const double MILLISECONDS_THROW_BALL_INTERVAL = 200;

	private void Awake()
	{
		m_Character = GetComponent<PlatformerCharacter2DCustom>();
	}
	
	/// <summary>
	/// Adds the 200 ms interval to the last throw time and compares the sum with now, e.g. a throw
	/// at 10.000 s gives true only after 10.200 s.
	/// </summary>
	private bool IsIntervalThrowBallPassed()
	{
		DateTime lastThrowingBallWithInterval = lastThrowingBallTime.AddMilliseconds(MILLISECONDS_THROW_BALL_INTERVAL);
		if(lastThrowingBallWithInterval < DateTime.Now)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	private void Update()
	{
		long currentTime = (DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond); //ms
		long minimumInterval = 50; //ms

		if (!m_Jump)
		{
			// Read the jump input in Update so button presses aren't missed.
			if (lastJumpTime < currentTime - minimumInterval && CanvasInterface.IsUserBusyWithInterfaceInputfield() == false)
			{
				m_Jump = IsUserWantJump();

				// The request is kept only if the character stands on ground with no roof overhead
				// and is not entering water; only then is jump energy taken and the timestamp
				// reset.
				if (m_Jump && m_Character.IsOnGroundBelowAndNotTouchingRoof() && m_Character.IsEnteringWater == false)
				{
					Engine.Main.RemoveMyEnergyFullFlow(CommonSettings.AMOUNT_ENERGY_JUMP);
					lastJumpTime = (DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond); //ms
				}
				else
				{
					m_Jump = false;
				}

				// The mouse path needs the button released while cursor hits are enabled; only the
				// canvas path is limited by the throw interval.
				m_Attacking = (Engine.Main.isCursorHitEnabled && Input.GetMouseButtonUp(0)) || (CanvasInterface.Instance.IsUserWantThrowBall() && IsIntervalThrowBallPassed());

				// Energy removal comes last, so with short-circuit evaluation it runs only when
				// attacking and throwing are both enabled, and a false return cancels the throw.
				if (m_Attacking && FeaturesManager.Instance.ThrowBallEnabled == true && Engine.Main.RemoveMyEnergyFullFlow(CommonSettings.AMOUNT_ENERGY_THROW_BALL))
				{
					float spawnPositionX = transform.position.x;
					const float SPAWN_POSITION_X_SLIGHT_OFFSET = 0.8f;
					if (m_Character.IsFacingRight)
					{
						spawnPositionX += SPAWN_POSITION_X_SLIGHT_OFFSET;
					}
					else
					{
						spawnPositionX -= SPAWN_POSITION_X_SLIGHT_OFFSET;
					}

					Vector2 direction;
					// A non-zero on-screen direction wins; otherwise the throw aims from the
					// character toward the mouse in world space, normalized to length 1.
					if (CanvasInterface.Instance.IsUserWantThrowBall() && CanvasInterface.Instance.GetThrowBallInterfaceDirection() != Vector2.zero)
					{
						direction = CanvasInterface.Instance.GetThrowBallInterfaceDirection();
					}
					else
					{
						direction = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition)-(new Vector2(transform.position.x,transform.position.y));
						direction = direction.normalized;
					}
					
					
					// A standing character turns toward the throw, with x of exactly 0 counting as
					// left; a running one keeps its facing.
					if(!GetComponent<PlatformerCharacter2DCustom>().IsRunning)
					{
						if(direction.x > 0f)
						{
							GetComponent<CharacterContainer>().UpdateSide(true);
						}
						else
						{
							GetComponent<CharacterContainer>().UpdateSide(false);
						}
					}
					// Plays the throw locally, then sends the same position, facing and direction
					// as a CTSThrowBall message.
					GetComponent<CharacterContainer>().ThrowBallAnim(transform.position.x, transform.position.y, m_Character.IsFacingRight, direction.x, direction.y, 0);
					
					Engine.Main.SendClass(new CTSThrowBall
					{
						X = transform.position.x,
						Y = transform.position.y,
						IsRightDirection = m_Character.IsFacingRight,
						DirectionX = direction.x,
						DirectionY = direction.y
					});
					
					// Restarts the interval checked by IsIntervalThrowBallPassed.
					lastThrowingBallTime = DateTime.Now;
					
					GameAnalytics.Record("throw_ball");
					GameAnalytics.RecordOnce("ga_once_first_throw", "first_throw_ball");
				}
			}
		}
	}

	private void FixedUpdate()
	{
		bool isUserWantCrouch = Input.GetKey(KeyCode.LeftShift);
		
		bool isUserWantMove = false;

		// Read the inputs.
		float directionMovingX = 0.0f;
		// Left is checked first, so holding both arrows moves left.
		if (IsUserWantGoLeft())
		{
			directionMovingX = -1.0f;
			isUserWantMove = true;
		}
		else if(IsUserWantGoRight())
		{
			directionMovingX = 1.0f;
			isUserWantMove = true;
		}
		else
		{
			directionMovingX = 0.0f;
		}

		bool isUserWantPassBelow = IsUserWantPassBelow();

		// Crouch is read straight from LeftShift and is not cleared here; only movement and
		// pass-below are zeroed while an input field is busy.
		if (CanvasInterface.IsUserBusyWithInterfaceInputfield())
		{
			directionMovingX = 0.0f;
			isUserWantPassBelow = false;
		}

		// Pass all parameters to the character control script.
		m_Character.Move(directionMovingX, isUserWantCrouch, m_Jump, m_Attacking, isUserWantMove, isUserWantPassBelow);
		
		// Cleared after Move so the jump is applied once and Update can read a new request.
		m_Jump = false;
	}
	
	bool OnSlope()
	{
		if(IsUserWantJump())
		{
			return false;
		}
		
		RaycastHit hit;
		
		// Ray length is half the height times the factor, e.g. height 2 and factor 1.5 give 1.5
		// units; any 3D hit whose normal is not straight up counts as a slope.
		if (Physics.Raycast(transform.position, Vector3.down, out hit, characterHeight / 2 * slopeForceRayLength))
			if (hit.normal != Vector3.up)
			{
				MonoBehaviour.print("OnSlope");
				return true;
			}

		return false;
	}

	public bool IsUserWantGoLeft()
	{
		if (CanvasInterface.IsUserBusyWithInterfaceInputfield()) return false;
		
		// The canvas check is skipped when CanvasInterface.Instance is missing, leaving only the
		// arrow key.
		return Input.GetKey(KeyCode.LeftArrow) || (CanvasInterface.Instance && CanvasInterface.Instance.IsUserWantGoLeft());
	}
	
	public bool IsUserWantGoRight()
	{
		if (CanvasInterface.IsUserBusyWithInterfaceInputfield()) return false;
		
		return Input.GetKey(KeyCode.RightArrow) || (CanvasInterface.Instance && CanvasInterface.Instance.IsUserWantGoRight());
	}
	
	public bool IsUserWantJump()
	{
		if (CanvasInterface.IsUserBusyWithInterfaceInputfield()) return false;
		
		return Input.GetKey(KeyCode.UpArrow) || (CanvasInterface.Instance && CanvasInterface.Instance.IsUserWantJump());
	}
	
	public bool IsUserWantPassBelow()
	{
		if (CanvasInterface.IsUserBusyWithInterfaceInputfield()) return false;
		
		return Input.GetKey(KeyCode.DownArrow) || (CanvasInterface.Instance && CanvasInterface.Instance.IsUserWantPassBelow());
	}
}
