using UnityEngine;

[ExecuteInEditMode]
public class SkyBehaviour : MonoBehaviour
{
#pragma warning disable
    public Color lowSkyColour;
    public Color highSkyColour;
#pragma warning restore

    // Use this for initialization
    void Start ()
    {
        // colour the sky vertices from low to high colour
        Mesh newMesh = gameObject.GetComponent<MeshFilter>().sharedMesh;

        // Vertex colour follows each vertex's v coordinate: 0 gives the low colour, 1 the high
        // colour. This edits the shared mesh, so every user of it changes.
        Vector2[] uvs = newMesh.uv;
        Color[] colours = new Color[uvs.Length];

        for( int i = 0; i < uvs.Length; i++ )
            colours[i] = Color.Lerp( lowSkyColour, highSkyColour, uvs[i].y );

        newMesh.colors = colours;
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
