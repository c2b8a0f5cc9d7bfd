using UnityEngine;

public class OutroFruits : MonoBehaviour
{
    Animator anim;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        // The fruit's animation begins as soon as it spawns.
        anim.SetTrigger("start");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
