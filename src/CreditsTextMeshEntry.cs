/*
 * Copies one string and two colours onto a pair of text meshes once at start, and places the
 * shadow mesh at the primary mesh's world position plus shadowOffset to make a drop shadow.
 */
using UnityEngine;

public class CreditsTextMeshEntry : MonoBehaviour
{

    public TextMesh primaryTextMesh;
    public TextMesh shadowTextMesh;
    [Multiline(10)]
    public string text;
    public Color primaryColor;
    public Color shadowColor;
    public Vector3 shadowOffset;

    // Use this for initialization
    void Start()
    {
        primaryTextMesh.text = text;
        shadowTextMesh.text = text;

        primaryTextMesh.color = primaryColor;
        shadowTextMesh.color = shadowColor;

        shadowTextMesh.transform.position = primaryTextMesh.transform.position + shadowOffset;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
