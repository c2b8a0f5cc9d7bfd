/*
 * Drives a goal's look each frame from the parent WormGoal's m_Open flag. When that flag changes,
 * it swaps the collider radius, animator bool and particle systems, and sets new target scale and
 * spin speeds. Every frame it eases scale and speeds toward those targets, advances wrapped
 * angles, and pushes 2x2 rotation matrices, offsets, cutoffs and scale into two materials.
 * suckPulse is a one-shot request set from outside, and EndPulse replays the open burst.
 */
using UnityEngine;

public class Goal2UV : MonoBehaviour
{
    private WormGoal wormGoalScript;
    private Animator anim;
    public SphereCollider thisCol;
    private float aCutoff1;
    private float aCutoff2;
    private float aCutoff3;

    private float aCutoff1WrappedTime;
    private float aCutoff2WrappedTime;
    private float aCutoff3WrappedTime;

    private Vector4 Pos1 = Vector4.zero;
    private Vector4 Pos2 = Vector4.zero;
    private Vector4 Cutoffs = Vector4.zero;

    public Material goalMat;
    public Material goalParticleMat;

    public ParticleSystem fxOpen;
    public ParticleSystem fxOpenBurst;
    public ParticleSystem fxClosed;

    /// <summary>
    /// Degrees per second that the open effect spins about its local z axis, 40 by default.
    /// </summary>
    public float fxOpenRotationSpeed = 40f;

    public bool goalUnlocked;

    /// <summary>
    /// Starts false, so a goal already open at Start takes the unlocked branch on the first Update,
    /// while a closed one runs neither branch and keeps its scene setup.
    /// </summary>
    private bool prevGoalUnlocked;

    //scale stuff
    private float scale = 1f;
    private float LerpScale = 1f;
    private float newScale = 1f;

    public bool suckPulse;

    private float pulseScale;

    //rotation Values
    private float diffuseRotationSpeed = 1f;
    private float newDifRotSpeed = 1f;
    private float diffuseWrappedTime;

    //limit time so we don't have a huge value blowing out the float accuracy
    private float wrapTimeLimit;

    private float alphaRotationSpeed = 2f;
    private float alpha2RotationSpeed = 1.3f;
    private float newAlphaRotSpeed = 1f;
    private float alphaWrappedTime;
    private float alpha2WrappedTime;

    private Vector4 rotationMatrix;
    private Vector4 rotationMatrix2;
    private Vector4 rotationMatrix3;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        // Update reads wormGoalScript every frame, so a WormGoal must exist on this object or a
        // parent.
        wormGoalScript = GetComponentInParent<WormGoal>();
        goalUnlocked = wormGoalScript.m_Open;
        // The wrapped angles only feed Sin and Cos, so wrapping at 2π keeps them small without
        // changing their output.
        wrapTimeLimit = 2.0f * Mathf.PI;
    }

    // Update is called once per frame
    void Update()
    {
        goalUnlocked = wormGoalScript.m_Open;
        if (goalUnlocked != prevGoalUnlocked)
        {
            if (goalUnlocked)
            {
                thisCol.radius = 1.2f;
                anim.SetBool("unlocked", true);
                newScale = 0.35f;
                fxClosed.Stop();
                fxOpen.Play();
                fxOpenBurst.Play();
                newDifRotSpeed = 3f;
                newAlphaRotSpeed = 1f;
            }
            else
            {
                thisCol.radius = 0.45f;
                anim.SetBool("unlocked", false);
                newScale = 1f;
                fxClosed.Play();
                fxOpen.Stop();
                newDifRotSpeed = 1f;
                newAlphaRotSpeed = 0.5f;
            }
        }

        if(suckPulse)
        {
            pulseScale = newScale * 0.1f;
            scale -= pulseScale;
            // Cleared so each request fires the pulse trigger only once.
            suckPulse = false;
            anim.SetTrigger("pulse");
        }

        if(fxOpen.isPlaying)
        {
            Vector3 currentRotation = fxOpen.transform.localRotation.eulerAngles;
            // Spins the open effect at fxOpenRotationSpeed degrees per second, for example 40 *
            // 0.016 ≈ 0.64 degrees in a 60 fps frame.
            currentRotation.z -= Time.deltaTime * fxOpenRotationSpeed;
            fxOpen.transform.localRotation = Quaternion.Euler(currentRotation);
        }

        // Ties the shader scale to the animated transform scale: localScale.x of 3 gives 0, and
        // 3.5 gives 0.1 subtracted from scale.
        pulseScale = (this.transform.localScale.x - 3f) * 0.2f;

        // Exponential easing: at 60 fps each frame closes about 8% (5 * 0.0167) of the gap to the
        // target scale.
        LerpScale = Mathf.Lerp(LerpScale, newScale, 5f * Time.deltaTime);
        scale = LerpScale - pulseScale;
        diffuseRotationSpeed = Mathf.Lerp(diffuseRotationSpeed, newDifRotSpeed, 2f * Time.deltaTime);
        alphaRotationSpeed = Mathf.Lerp(alphaRotationSpeed, newAlphaRotSpeed, 2f * Time.deltaTime);

        // Repeat keeps each angle in [0, 2π) however long the goal runs.
        diffuseWrappedTime = Mathf.Repeat(diffuseWrappedTime + diffuseRotationSpeed * Time.deltaTime, wrapTimeLimit);
        alphaWrappedTime = Mathf.Repeat(alphaWrappedTime + alphaRotationSpeed * Time.deltaTime, wrapTimeLimit);
        alpha2WrappedTime = Mathf.Repeat(alpha2WrappedTime + alpha2RotationSpeed * Time.deltaTime, wrapTimeLimit);

        float sinValue = Mathf.Sin(diffuseWrappedTime);
        float cosValue = Mathf.Cos(diffuseWrappedTime);
        float sinAlpha = Mathf.Sin(alphaWrappedTime);
        float cosAlpha = Mathf.Cos(alphaWrappedTime);
        float sinAlpha2 = Mathf.Sin(alpha2WrappedTime);
        float cosAlpha2 = Mathf.Cos(alpha2WrappedTime);

        // Turns the goal 2 degrees per second about world z through its own position.
        this.transform.RotateAround(this.transform.position, Vector3.forward, 2.0f * Time.deltaTime);

        //define rotation matrix for diffuse
        rotationMatrix.x = cosValue;
        rotationMatrix.y = sinValue;
        rotationMatrix.z = -sinValue;
        rotationMatrix.w = cosValue;

        rotationMatrix2.x = cosAlpha;
        // The sine signs are swapped relative to the other two matrices, so for the same angle
        // this one turns the opposite way.
        rotationMatrix2.y = -sinAlpha;
        rotationMatrix2.z = sinAlpha;
        rotationMatrix2.w = cosAlpha;

        rotationMatrix3.x = cosAlpha2;
        rotationMatrix3.y = sinAlpha2;
        rotationMatrix3.z = -sinAlpha2;
        rotationMatrix3.w = cosAlpha2;

        goalMat.SetVector("_Offset", new Vector4(this.transform.position.x - 0.5f, this.transform.position.y - 0.5f, 0f, 0f));
        goalMat.SetVector("_Rotation", rotationMatrix);
        goalMat.SetVector("_Rotation2", rotationMatrix2);
        goalMat.SetVector("_Rotation3", rotationMatrix3);

        goalParticleMat.SetVector("_Offset", new Vector4(this.transform.position.x - 0.5f, this.transform.position.y - 0.5f, 0f, 0f));
        goalParticleMat.SetVector("_Rotation", rotationMatrix);

        // These feed Sin as radians, so they wrap at 2π too.
        aCutoff1WrappedTime = Mathf.Repeat(aCutoff1WrappedTime + 0.7f * Time.deltaTime, wrapTimeLimit);
        aCutoff2WrappedTime = Mathf.Repeat(aCutoff2WrappedTime + 1.4f * Time.deltaTime, wrapTimeLimit);
        aCutoff3WrappedTime = Mathf.Repeat(aCutoff3WrappedTime + 2.9f * Time.deltaTime, wrapTimeLimit);

        // aCutoff1 swings between 0.1 and 0.3; aCutoff2 and aCutoff3 swing between 0.25 and 0.75
        // at faster rates.
        aCutoff1 = Mathf.Sin(aCutoff1WrappedTime) * 0.1f + 0.2f;
        aCutoff2 = Mathf.Sin(aCutoff2WrappedTime) * 0.25f + 0.5f;
        aCutoff3 = Mathf.Sin(aCutoff3WrappedTime) * 0.25f + 0.5f;

        // Both offsets trace a circle of radius 0.05 on the same angle, with sine and cosine
        // swapped.
        Pos1 = new Vector4(Mathf.Sin(aCutoff1WrappedTime) * 0.05f, Mathf.Cos(aCutoff1WrappedTime) * 0.05f, 0f, 0f);
        Pos2 = new Vector4(Mathf.Cos(aCutoff1WrappedTime) * 0.05f, Mathf.Sin(aCutoff1WrappedTime) * 0.05f, 0f, 0f);
        // The x and y cutoffs are scaled to 0.06–0.18 and 0.15–0.45, and scale rides in w.
        Cutoffs = new Vector4(aCutoff1 * 0.6f, aCutoff2 * 0.6f, aCutoff3, scale);

        // The Vector4 values are passed as colours through the implicit Vector4-to-Color
        // conversion.
        goalMat.SetColor("_Pos1", Pos1);
        goalMat.SetColor("_Pos2", Pos2);
        goalMat.SetColor("_Cutoffs", Cutoffs);

        goalParticleMat.SetFloat("_Scale", scale);

        // Stored last so the next frame compares against this frame's state.
        prevGoalUnlocked = goalUnlocked;
    }

    public void EndPulse()
    {
        fxOpenBurst.Play();
    }
}
