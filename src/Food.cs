using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fruit on the grid. Eat() only records the eater; the callback, growth, grid removal and destroy
/// run in the next Update, and IsResolved stays false until then.
/// </summary>
public class Food : MonoBehaviour, IIsResolved {
    public delegate void DEaten(GameObject a_Snake);
    public event DEaten m_EatCallback = null;
    private GameObject m_ToEat = null;
    public GameObject m_SpawnFX = null;
    private GameObject m_SpawnFX_i = null;
    public GameObject m_SpawnFXCircle = null;
    private GameObject m_SpawnFXCircle_i = null;
    public GameObject m_EatenFX = null;
    private GameObject m_EatenFX_i = null;
    public GameObject m_EatenInitialBurstFX = null; // shown once, when fruit is eaten
    private GameObject m_EatenInitialBurstFX_i = null;
    public AudioClip m_EatenSound = null;
    public Color32 m_FruitColorForFX = Color.white;
    public bool IsResolved() {
        return m_ToEat == null;
    }
    /// <summary>
    /// A second call before the next Update replaces the first eater, so only the last snake to
    /// call this grows.
    /// </summary>
    public void Eat(GameObject a_Snake) {
        m_ToEat = a_Snake;
    }
    void Update() {
        if (m_ToEat != null) {
            if (m_EatCallback != null) {
                // Subscribers run before Grow and before the fruit leaves the grid, so they still
                // see the pre-eat state.
                m_EatCallback(m_ToEat);
            }
            SpawnInitialBurstEffect();
            SpawnTrailEffect();
            m_ToEat.GetComponent<Snake>().Grow();
            // Requires the parent to carry a GridLogic; the fruit must leave the grid before it is
            // destroyed.
            transform.parent.GetComponent<GridLogic>().Remove(gameObject);
            m_ToEat=null;
            Destroy(gameObject);
        }
    }
    void SpawnTrailEffect() { // eaten fruit leaves a particle trail all the way down the slice of the snake
        if(m_EatenFX != null && m_EatenFX_i == null) {
            // This instance is never destroyed here, unlike the burst effect.
            m_EatenFX_i = GameObject.Instantiate(m_EatenFX, transform.position, Quaternion.identity) as GameObject;
            Renderer[] r = m_EatenFX_i.GetComponentsInChildren<Renderer>(); // update the tint color of the fx particle to the fruit's color
            foreach(Renderer rend in r) {
                rend.material.SetColor("_TintColor",m_FruitColorForFX);
            }
        }
    }
    void SpawnInitialBurstEffect() { // when the fruit is eaten a burst particle effect is shown once
        if(m_EatenInitialBurstFX != null
            && m_EatenInitialBurstFX_i == null) {
            m_EatenInitialBurstFX_i = GameObject.Instantiate(m_EatenInitialBurstFX, transform.position, Quaternion.identity) as GameObject;
            Renderer[] r = m_EatenInitialBurstFX_i.GetComponentsInChildren<Renderer>(); // again here we update the tint color of the particle effect to the fruit's color
            foreach(Renderer rend in r) {
                rend.material.SetColor("_TintColor",m_FruitColorForFX);
            }
            // Only the burst is timed out, after three seconds.
            Destroy(m_EatenInitialBurstFX_i,3f); // destroy it after three seconds
        }
    }
    public void SpawnEffect() { // when a level starts, the fruits are shown via particle effects too
        // Nothing spawns unless both prefabs are set, and the null check on the instance stops a
        // second call from duplicating the effect.
        if (m_SpawnFX != null && m_SpawnFX_i == null && m_SpawnFXCircle != null) {
            m_SpawnFXCircle_i = GameObject.Instantiate(m_SpawnFXCircle, transform.position, Quaternion.identity) as GameObject;
            // Only skinned mesh renderers of the circle are tinted.
            SkinnedMeshRenderer[] r = m_SpawnFXCircle_i.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (Renderer rend in r) {
                rend.material.SetColor("_TintColor",m_FruitColorForFX); // same for these fire-burst effects
            }
            m_SpawnFX_i = GameObject.Instantiate(m_SpawnFX, transform.position, Quaternion.identity) as GameObject;
            Renderer[] fxRenderers = m_SpawnFX_i.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in fxRenderers) {
                rend.material.SetColor("_TintColor",m_FruitColorForFX);
            }
        }
    }
}
