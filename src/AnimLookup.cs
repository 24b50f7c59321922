/*
 * Animates a sprite on a textured quad by rewriting the mesh UVs to show one cell of a
 * sprite-sheet grid at a time. Awake works out how many cells fit across and down the material's
 * texture. RegisterAnimation stores frame lists, and PlayAnimation picks one by name and shows its
 * first frame. After that, Update counts down each frame's duration and moves to the next cell.
 * FacingRight mirrors the displayed cell horizontally. RefreshTexture must only run after
 * IndexFrames, because it divides by the column count.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimLookup : MonoBehaviour
{
    public int frameWidth;
    public int frameHeight;
    /// <summary>
    /// Filled once by IndexFrames from the texture size. A texture narrower than frameWidth gives 0
    /// here, which RefreshTexture would divide by.
    /// </summary>
    private int m_frameColumns;
    private int m_frameRows;

    /// <summary>
    /// Index into the sprite sheet, counted left to right and then top to bottom. It is not a
    /// position within the active animation.
    /// </summary>
    private int m_currentFrame;
    private bool m_facingRight;
    private float m_frameTimer;

    private List<AnimData> m_anims;
    private AnimData m_activeAnim;
    
    /// <summary>
    /// Runs after Awake, so the grid size is known by the time the initial frame 0 is drawn.
    /// </summary>
    void Start()
    {
        RefreshTexture();
    }

    void Awake()
    {
        m_anims = new List<AnimData>();
        m_activeAnim = null;

        m_currentFrame = 0;
        m_facingRight = true;
        m_frameTimer = 0.0f;

        IndexFrames();
    }

    /// <summary>
    /// A frameTime of 0 or less freezes the animation on its current frame. Once the last frame of
    /// a non-looping animation is shown, the active animation is cleared. The sheet then keeps that
    /// last cell, and ActiveAnimName becomes empty.
    /// </summary>
    void Update()
    {
        if (m_activeAnim != null && m_activeAnim.frameTime > 0.0f)
        {
            if (m_frameTimer <= 0.0f)
            {
                m_frameTimer = m_activeAnim.frameTime;
                m_currentFrame = m_activeAnim.GetNextFrame();
                RefreshTexture();

                if(!m_activeAnim.isLooping && m_activeAnim.GetIsAtLastFrame())
                {
                    m_activeAnim = null;
                }
            }
            else
            {
                m_frameTimer -= Time.deltaTime;
            }
        }
    }

    void IndexFrames()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        Texture tex = renderer.sharedMaterial.mainTexture;
        
        m_frameColumns = tex.width / frameWidth;
        m_frameRows = tex.height / frameHeight;
    }

    void RefreshTexture()
    {
        // Turns the frame number into pixel offsets on the grid. With a 128-pixel-wide texture and
        // frameWidth 32 there are 4 columns, so frame 6 lands in column 2, row 1.
        int offsetX = (m_currentFrame % m_frameColumns) * frameWidth;
        int offsetY = (m_currentFrame / m_frameColumns) * frameHeight;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        Texture tex = renderer.sharedMaterial.mainTexture;

        // UV v runs bottom-up while rows count top-down, so the origin is the cell's top edge
        // measured from 1. The height is negative so that adding it moves downward.
        Vector2 uvOrigin = new Vector2(offsetX / (float)tex.width, 1.0f - (offsetY / (float)tex.height));
        Vector2 uvDims = new Vector2(frameWidth / (float)tex.width, -(frameHeight / (float)tex.height));

        // To face left, start from the cell's right edge and use a negative width, which samples
        // the same cell mirrored.
        if (!m_facingRight)
        {
            offsetX += frameWidth;
            uvOrigin.x = offsetX / (float)tex.width;
            uvDims.x *= -1.0f;
        }

        // Assumes a quad whose first four vertices take these corners in this order. Each corner
        // is origin plus 0 or 1 times each dimension.
        Vector2[] uvs = new Vector2[mesh.uv.Length];

        Vector2 uvTL = uvOrigin;
        uvs[0] = uvTL + new Vector2(uvDims.x * 0.0f, uvDims.y * 1.0f);
        uvs[1] = uvTL + new Vector2(uvDims.x * 1.0f, uvDims.y * 0.0f);
        uvs[2] = uvTL + new Vector2(uvDims.x * 1.0f, uvDims.y * 1.0f);
        uvs[3] = uvTL + new Vector2(uvDims.x * 0.0f, uvDims.y * 0.0f);

        mesh.uv = uvs;
    }

    public void RegisterAnimation(string name, int[] frames, float frameSecs)
    {
        AnimData newAnim = new AnimData(name, frames, frameSecs);
        m_anims.Add(newAnim);
    }

    public void PlayAnimation(string name, bool loop = true)
    {
        // Asking for the animation already running does nothing, so calling this every frame does
        // not restart it.
        if(m_activeAnim == null || m_activeAnim.name != name)
        {
            Debug.Log("Play anim: " + name);
            m_activeAnim = FindAnimation(name);
            m_activeAnim.isLooping = loop;

            // Rewinds the animation and shows its first frame at once, giving it a full frameTime
            // before the first advance.
            m_currentFrame = m_activeAnim.ResetFrameIndex();
            m_frameTimer = m_activeAnim.frameTime;

            RefreshTexture();
        }
    }

    /// <summary>
    /// Returns the first animation registered under this name, so a repeated name shadows later
    /// entries. Returns null when the name is unknown.
    /// </summary>
    private AnimData FindAnimation(string name)
    {
        foreach(AnimData anim in m_anims)
        {
            if (anim.name == name)
                return anim;
        }

        return null;
    }

    //Properties
    public bool FacingRight { set { m_facingRight = value; RefreshTexture(); } }
    public string ActiveAnimName { get { return m_activeAnim != null ? m_activeAnim.name : string.Empty; } }
}
