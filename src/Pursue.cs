using UnityEngine;

public class Pursue : MonoBehaviour
{
	// This enum is to determine how the enemy is behaving
	private enum PursueStates { chase, happy, flee }

	// This serializedfield is going to be used to change the state of the enemy
	// We're going to give the enemy an inspector window with some fun stuff to plug in and out for
	// testing purposes.
	[SerializeField] private PursueStates m_State;

	// Because I'm playing around with different behaviours towards the player character, I'm going to add some variables
	// Below to play around with different behaviours and see what works best for our game
	// One variable is a turn type to determine how the enemy blends its current direction towards the new one.
	// Below are the two turn types.
	private enum TurnTypes { lerp, slerp }
	[SerializeField] private TurnTypes m_TurnType;

	// the speed and turning speed respectively
	// the speed variable determines how fast the enemy is moving about and the turnspeed refers to the turn rate, or how quickly the enemy
	// will turn to face the player, or get back on track.
	[SerializeField] private float m_Speed, m_TurnSpeed;

	// Here we will add firstly the target itself, which falls back to the player if none is assigned.
	[SerializeField] private Transform m_Target;

	// Now we'll add a range to the target, this will allow the enemy to create some distance between them and the player when needed and flee from them as necessary
	// This is important because the enemy will respond a certain way to the player if there status is chase or flee.
	[SerializeField] private Vector2 m_TargetDistanceRange;
	private float m_MinDist, m_MaxDist;

	// so the purpose of the next two bools is so that we can see what the enemy will do under certain circumstances.
	// For example if we make the enemy only pursue the player if it can't see it, we can then see how this will affect them and if it can make them smarter and harder to
	// predict, therefore making them more challenging.
	[SerializeField] private bool OnlyPursueIfCantSee, AlwaysPursueIfCantSee;

	// here we take notice of the walls that is in the enemy's surroundings.
	[SerializeField] private LayerMask m_Walls;
	// This variable is the direction the enemy is currently moving in, steered towards the target or along the pathfinding flow field.
	private Vector3 m_MoveDirection;

	// the directions passed on to the animator
	private float m_AnimX, m_AnimY;

	// the tickrate is how often the enemy re-evaluates its state and direction.
	[SerializeField] private float m_TickRate;

	// the offset is a random fraction of the tickrate so that enemies don't all tick on the same frame
	// the lasttick keeps track of when the last tick happened
	private float m_TickOffset, m_LastTick;
	
	// This is simply a way to get components that are in the enemy to use functionality such as calling functions and managing variables within certain components.
	private Rigidbody2D rb;

	// Here we can observe an animator which we are using to define animations for the enemy to perform.
	[SerializeField] private Animator anim;

	[SerializeField] private bool m_IgnoreAnim;

	public bool Active;

	void Start()
	{
		// here we use the earlier assigned component and retrieving that in order to use methods and functions that we will maybe use throughout our coding
		rb = GetComponent<Rigidbody2D>();

		// this just a fail safe in order to get the player to target if the enemy is not targeting one.
		if (!m_Target)
		{
			m_Target = PublicVars.instance.Player;
		}

		// specifically we are randomising the tick offset here so that we get the intended result seen in the previous comment.
		m_TickOffset = Random.value;
		Active = true;

		// the distances are squared so they can be compared against square magnitudes
		m_MinDist = m_TargetDistanceRange.x * m_TargetDistanceRange.x;
		m_MaxDist = m_TargetDistanceRange.y * m_TargetDistanceRange.y;
	}

	// Here is just some simple animation to allow the enemy to move around in the world it was placed in, allow it to seek the player with the help of 
	// the fields defined above and then run animations for it that we have retrieved from the animator above
	void Update()
	{
		if (Time.time + m_TickRate * m_TickOffset > m_LastTick + m_TickRate)
		{
			m_LastTick += m_TickRate;
			Tick();
		}
		
		if (Active)
		{
			if (!m_IgnoreAnim)
			{
				m_AnimX = Mathf.Abs(m_MoveDirection.normalized.x) < 0.7071f ? 0 : Mathf.Sign(m_MoveDirection.x);
				m_AnimY = Mathf.Abs(m_MoveDirection.normalized.y) < 0.7071f ? 0 : Mathf.Sign(m_MoveDirection.y);
			}

			switch (m_State)
			{
				case PursueStates.chase:
					rb.velocity = m_MoveDirection * m_Speed;
					if (!m_IgnoreAnim)
					{
						anim.SetFloat("VelocityX", m_AnimX);
						anim.SetFloat("VelocityY", m_AnimY);
						anim.SetFloat("Magnitude", 2f);
					}
					break;
				case PursueStates.happy:
					rb.velocity = Vector2.zero;
					if (!m_IgnoreAnim)
					{
						anim.SetFloat("VelocityX", m_AnimX);
						anim.SetFloat("VelocityY", m_AnimY);
						anim.SetFloat("Magnitude", 0f);
					}
					break;
				case PursueStates.flee:
					rb.velocity = m_MoveDirection * -m_Speed;
					if (!m_IgnoreAnim)
					{
						anim.SetFloat("VelocityX", -m_AnimX);
						anim.SetFloat("VelocityY", -m_AnimY);
						anim.SetFloat("Magnitude", 2f);
					}
					break;
				default:
					break;
			}
		}
		else
			rb.velocity = Vector2.zero;
	}

	// Here again we make use of switch statements, this time to pick the state of the enemy and steer its move direction.
	private void Tick()
	{
		// Firstly we have to take the position of the enemy and subtract it from the target's position
		// the square magnitude of that vector gives us the squared distance between the two, which we compare against the squared range
		float targetD = (transform.position - m_Target.position).sqrMagnitude;
		
		// if a wall blocks the line of sight to the target, the enemy shall chase the target
		if (AlwaysPursueIfCantSee && !CanSeeTarget())
		{
			m_State = PursueStates.chase;
		}

		// if the enemy can still see the player however, it will remain happy and not pursue the player
		else if (OnlyPursueIfCantSee && CanSeeTarget())
		{
			m_State = PursueStates.happy;
		}

		// the target distance max is the maximum allowable distance between the target and the enemy.
		// this next if statement is telling the enemy
		// to chase the player if the distance between them exceeds that of the allowable maximum.
		else if (targetD > m_MaxDist)
		{
			m_State = PursueStates.chase;
		}

		// plus it should flee if it gets too close to it for comfort as well
		// now if they are too close for comfort, we set the enemy to flee
		else if (targetD < m_MinDist)
		{
			m_State = PursueStates.flee;
		}

		// otherwise just stay happy
		// this sums up different cases of the enemy pursue in its range where it will be_
		// >		Chasing the player is it is too far away
		// >		Happy with just avoiding the player or not chasing it because they are in a comfortable distance
		// >		or fleeing from the player because they are too close
		else
		{
			m_State = PursueStates.happy;
		}


		// Here is just where we use a variation in the methods to assign the move direction to the enemy,
		// heading straight for the target when it is in sight, otherwise following the pathfinding flow field
		switch (m_TurnType)
		{
			case TurnTypes.lerp:
				if (CanSeeTarget())
				{
					m_MoveDirection = Vector3.Lerp(m_MoveDirection, (m_Target.position - transform.position).normalized, m_TurnSpeed);
				}
				else
				{
					m_MoveDirection = Vector3.Lerp(m_MoveDirection, PathFinding.instance.m_Grid.NodeFromWorldPosistion(transform.position).FlowVector, m_TurnSpeed);
				}
				break;
			case TurnTypes.slerp:
				if(CanSeeTarget())
				{
					m_MoveDirection = Vector3.Slerp(m_MoveDirection, (m_Target.position - transform.position).normalized, m_TurnSpeed);
				}
				else
				{
					m_MoveDirection = Vector3.Slerp(m_MoveDirection, PathFinding.instance.m_Grid.NodeFromWorldPosistion(transform.position).FlowVector, m_TurnSpeed);
				}
				break;
			default:
				break;
		}
	}
	
	// This next method is to see if the enemy can see its target, depending on the wall layers
 //In essence this tells us that if the target is in sight the enemy will return positive
public bool CanSeeTarget()
{
    if (Physics2D.Linecast(transform.position, m_Target.position, m_Walls)) return false;
    return true;
   }
}
