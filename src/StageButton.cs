using UnityEngine;
using AnimationOrTween;

/// <summary>
/// Clickable stage entry made by Menu; holds the stage index to load.
/// </summary>
public class StageButton : MonoBehaviour
{
    /// <summary>
    /// -1 marks an unassigned button; clicks are ignored until Menu sets an index.
    /// </summary>
    public int stageIndex = -1;

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    private void OnClick()
    {
        if( stageIndex >= 0 )
        {
            Camera.main.GetComponent<UIManager>().menu.FadeToStage( stageIndex );
        }
    }
}
