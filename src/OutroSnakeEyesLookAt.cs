/*
 * Turns a snake head's eyes toward nearby fruit and eats it. On Animators with more than five
 * layers, each frame it finds a Fruit-tagged object within 3 units, fades layer 3 in or out,
 * scrubs that layer's LookAround state to the fruit's direction, and destroys the fruit once it is
 * within 1 unit; the hungry bool tracks whether a fruit was found.
 */
using UnityEngine;

public class OutroSnakeEyesLookAt : MonoBehaviour
{
    public float m_BlendSpeed = 1.0f;
    public float m_LookAtSpeed = 0.2f;
    Animator animator;
    GameObject m_LookAt;
    GameObject curFruit;

    bool hungry = false;
    bool prevHungry = false;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
        prevHungry = hungry;
    }

    public void ResetLookAt()
    {
        m_LookAt = null;
    }

    public void LookAt(GameObject a_GO)
    {
        m_LookAt = a_GO;
    }

    void Update()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        //if we have a LookAround layer
        if (animator.layerCount > 5)
        {
            AnimatorStateInfo curInfo = animator.GetCurrentAnimatorStateInfo(3);

            float weight = animator.GetLayerWeight(3);
            Vector3 closestFruit = FindClosestFruit(transform.position);
            hungry = false;
            if (closestFruit != Vector3.zero)
            {
                hungry = true;
                // The blend rate is per second: with m_BlendSpeed 1 the layer goes from 0 to full
                // weight in one second.
                animator.SetLayerWeight(3, Mathf.Min(1.0f, weight + (Time.deltaTime * m_BlendSpeed)));

                Vector3 dir = Vector3.right;
                Vector3 rotated = Quaternion.AngleAxis((180.0f / Mathf.PI) * Mathf.Atan2(dir.y, dir.x), -Vector3.forward) * (closestFruit - transform.position);
                rotated.Normalize();
                // Maps the direction to 0..1, counterclockwise from right: a fruit above gives
                // π/2, so 0.25; one to the left gives 0.5; one below gives -π/2 + 2π, so 0.75.
                float angle = (Mathf.Atan2(rotated.y, rotated.x) + (Mathf.PI * 2.0f)) % (Mathf.PI * 2.0f);
                angle /= Mathf.PI * 2.0f;

                float goalAngle = curInfo.normalizedTime;

                animator.Play("LookAround", 3, Mathf.Repeat(angle, 1f));

                Vector3 headPos = transform.position;
                headPos.z = closestFruit.z;
                if (Vector3.Distance(headPos, closestFruit) < 1)
                {
                    // curFruit was set by this frame's FindClosestFruit, so it is the object at
                    // closestFruit.
                    EatFruit(curFruit);
                    print("should nomnom");
                }
            }
            else
            {
                if (weight != 0)
                {
                    animator.SetLayerWeight(3, Mathf.Max((float)(0), weight - (Time.deltaTime * m_BlendSpeed)));
                }
            }
        }

        if (hungry != prevHungry)
        {
            animator.SetBool("hungry", hungry);
        }
        prevHungry = hungry;
    }

    Vector3 FindClosestFruit(Vector3 headPos)
    {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag("Fruit");
        // Vector3.zero stands for no fruit in range, so a fruit exactly at the world origin is
        // treated as none.
        Vector3 closest = Vector3.zero;
        int i = 0;

        foreach (GameObject go in gos)
        {
            headPos.z = go.transform.position.z;
            float distance = Vector3.Distance(headPos, go.transform.position);
            // Keeps the last fruit within 3 units in array order, not the nearest; z is matched
            // first so only x and y count.
            if (distance < 3)
            {
                closest = go.transform.position;
                curFruit = go;
            }
            i++;
        }

        return closest;
    }

    void EatFruit(GameObject fruit)
    {
        animator.SetTrigger("eat");
        print("nomnom");
        Destroy(fruit);
    }
}
