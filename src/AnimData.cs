/*
 * Holds one named animation as an ordered list of sprite-sheet frame numbers and steps through it,
 * either wrapping at the end or holding on the final frame.
 */
using UnityEngine;

public class AnimData
{
    public string name;
    public float frameTime;
    public bool isLooping;

    private int[] m_frames;
    private int m_frameIndex;

    public AnimData(string nameID, int[] frameList, float frameSecs)
    {
        name = nameID;
        m_frames = frameList;
        frameTime = frameSecs;
        isLooping = false;
        ResetFrameIndex();
    }

    public int ResetFrameIndex()
    {
        m_frameIndex = 0;
        return m_frames[m_frameIndex];
    }

    /// <summary>
    /// Advances one step and returns that frame number. For frames {4,5,6} at index 2, a looping
    /// animation wraps to index 0 and returns 4. A non-looping one steps back to index 2 and keeps
    /// returning 6.
    /// </summary>
    public int GetNextFrame()
    {
        ++m_frameIndex;
        if (m_frameIndex >= m_frames.Length)
        {
            if (isLooping)
            {
                m_frameIndex = 0;
            }
            else
            {
                --m_frameIndex;
            }
        }

        return m_frames[m_frameIndex];
    }

    public bool GetIsAtLastFrame()
    {
        return m_frameIndex == (m_frames.Length - 1);
    }
}
