/*
 * Drives the snake head's Animator. Start enables the layer for playerIndex and can put the head
 * to sleep. Each frame, Update turns the head toward m_LookAt by scrubbing the LookAround clip on
 * layer 3, and fades that layer in or out. It also restarts the idle clip with a random variant.
 * PlayAnim and Pose translate a move name into the "direction" parameter and run MovementState on
 * layer 4 from its start or its end.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnakeHead : MonoBehaviour
{
	/// <summary>
	/// Move names to the "direction" values the Animator expects; it is shared by all heads and
	/// filled once by the static constructor.
	/// </summary>
	private static Dictionary<string,float> mappings;

	public float m_Speed = 1.0f;
    
    public bool startAsleep = true;

    int idleStateTag = Animator.StringToHash("Idles");
    int playerIndexInt;
    float randomIdle;
    float prevRandomIdle;

	public float m_BlendSpeed = 1.0f;
	public float m_LookAtSpeed = 0.2f;
	private GameObject m_LookAt = null;

	public float playerIndex = 1;

	private Animator animator;

	static SnakeHead()
	{
		mappings = new Dictionary<string,float>();
		mappings.Add("straight_to_straight", 1);
		mappings.Add("left_to_straight", 2);
		mappings.Add("right_to_straight", 3);
		mappings.Add("straight_to_left", 4);
		mappings.Add("straight_to_right", 5);
		mappings.Add("left_to_left", 6);
		mappings.Add("left_to_right", 7);
		mappings.Add("right_to_left", 8);
		mappings.Add("right_to_right", 9);

		mappings.Add("nothing_to_straight", 10);
		mappings.Add("nothing_to_left", 11);
		mappings.Add("nothing_to_right", 12);

		mappings.Add("straight_to_nothing", 13);
	}
    
	public void SetSpeed(float a_Val)
	{
		m_Speed = a_Val;
	}

    public void Start()
    {
		animator = GetComponent<Animator>();

		// The inspector value is 1-based; it is turned into a 0-based layer index, so the default
		// 1 enables layer 0 at full weight.
		playerIndex -= 1;
		playerIndexInt = (int)playerIndex;
		animator.SetLayerWeight(playerIndexInt, 1);
		animator.SetFloat("playerIndex", playerIndex);

        if (startAsleep)
        {
            animator.SetBool("sleeping", true);
        }
    }

	private Transform LocateSnake(Transform a_Cur)
	{
		if(a_Cur == null) // Yeah a bit crap
		{
			return null;
		}
		if(a_Cur.GetComponent<Snake>() != null)
		{
			return a_Cur;
		}
		return LocateSnake(a_Cur.parent);
	}

	public void ResetLookAt()
	{
		m_LookAt = null;
	}

	public void LookAt(GameObject a_GO)
	{
		m_LookAt = a_GO;
	}

	public void Update()
	{
        AnimatorStateInfo stateInfoLayer0 = animator.GetCurrentAnimatorStateInfo(0);
		// The look-at code indexes layers 3 and 4, so controllers with five or fewer layers skip
		// it entirely.
		if(animator.layerCount > 5)
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(3);
			float currentWeight = animator.GetLayerWeight(3);
			// Looking is suppressed while sleeping or while layer 0 is in a state tagged eating or
			// clicked; in those cases the else branch fades layer 3 out.
			if(m_LookAt != null && !animator.GetBool("sleeping") 
                && stateInfoLayer0.tagHash != Animator.StringToHash("eating") 
                && stateInfoLayer0.tagHash != Animator.StringToHash("clicked"))
			{
				Transform l_Snake = Utility.FindParentWithScript<Snake>(this.transform);
				GridLogic l_Grid = Utility.FindParentWithScript<GridLogic>(l_Snake.transform).GetComponent<GridLogic>();
				Vector3 l_SnakePos = (Vector3)l_Grid.GetPosition(l_Snake.gameObject);
				// Both positions are grid cells, so l_Dist is the target's offset from the snake
				// in grid units.
				Vector3 l_Dist = (Vector3)l_Grid.GetPosition(m_LookAt) - l_SnakePos;

				List<Point2DI> l_Shape = IOccupier.GetShape(l_Snake.gameObject);
				// The weight rises by m_BlendSpeed per second up to 1, even when the shape is too
				// short to aim.
				animator.SetLayerWeight(3, Mathf.Min(1, currentWeight + Time.deltaTime * m_BlendSpeed));
				if(l_Shape.Count > 1)
				{
					// The negated second shape entry serves as the zero-angle direction, and the
					// rotation below expresses l_Dist relative to it.
					Vector3 l_ZeroDir = (Vector3)(-l_Shape[1]);
					Vector3 l_RelDist =  Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(l_ZeroDir.y, l_ZeroDir.x), Vector3.back) * (l_Dist);
					l_RelDist.Normalize();

					// Adding 2π before the modulo moves negative results into range; for example,
					// -π/2 becomes 3π/2, which is then 0.75 of a turn.
					float angle = (Mathf.Atan2(l_RelDist.y, l_RelDist.x) + 2.0f * Mathf.PI) %  (2.0f * Mathf.PI); // 0 - 2Pi
					angle = angle * (1.0f/(2.0f*Mathf.PI)); // 0 - 1
                    float current = stateInfo.normalizedTime;
                    // The clip is one full turn: the target is moved by whole turns to within half a
                    // turn of the current time, so the head turns the short way across 0.
                    angle += Mathf.RoundToInt(current - angle);
                    // Within 0.01 of a turn the head snaps to the target. Otherwise it covers the
                    // fraction m_LookAtSpeed of the remaining gap each frame, and Repeat wraps the
                    // result back into 0 to 1.
                    if(Mathf.Abs(angle-current) < 0.01f)
                    {
					    animator.Play("LookAround", 3, Mathf.Repeat(angle, 1f));
                    }
                    else
                    {
					    animator.Play("LookAround", 3, Mathf.Repeat(Mathf.Lerp(current, angle, m_LookAtSpeed), 1f));
                    }
				}
			}
			else
			{
				if(currentWeight != 0.0f)
				{
					// Fades the layer out at the same rate it fades in, and stops touching it once
					// the weight is 0.
					animator.SetLayerWeight(3, Mathf.Max(0, currentWeight - Time.deltaTime * m_BlendSpeed));
				}
			}
		}

        // When an idle pass ends, Random.Range(0, 2) picks 0 or 1. Because a repeat is forced to
        // 0, variant 1 never plays twice in a row.
        if (stateInfoLayer0.normalizedTime >= 1 && stateInfoLayer0.tagHash == idleStateTag)
        {
            randomIdle = UnityEngine.Random.Range(0, 2);
            if (randomIdle == prevRandomIdle)
            {
                randomIdle = 0;
            }
            animator.SetFloat("randomIdle", randomIdle);
            animator.Play("Idles", 0, 0.0f);
            prevRandomIdle = randomIdle;
        }
	}

	public void PlayAnim(string a_Anim)
	{
		try
		{
			// An unknown name makes the dictionary lookup throw, which lands in the catch and is
			// only logged.
			animator.SetFloat("direction", mappings[a_Anim]);
			animator.Play("MovementState", 4, 0.0f);
			// Stepping the Animator now makes the new state take effect this frame instead of on
			// its next update.
			animator.Update(Time.deltaTime);
		}
		catch(System.Exception e)
		{
			Utility.Log("Couldn't play anim: " + a_Anim + "\nMessage:" + e.Message);
		}
	}
	
	public void Pose(string a_Anim)
	{
		// Fetches the Animator directly instead of using the cached field, so Pose also works if
		// it is called before Start.
		Animator l_Animator = GetComponent<Animator>();
		try
		{
			l_Animator.SetFloat("direction", mappings[a_Anim]);
            // A normalized time of 1.0 jumps to the clip's last frame, so the head holds the end
            // pose of the move.
            l_Animator.Play("MovementState", 4, 1.0f);
			l_Animator.Update(Time.deltaTime);
		}
		catch(System.Exception e)
		{
			Utility.Log("Couldn't pose anim: " + a_Anim + "\nMessage:" + e.Message);
		}
	}
}
