/*
 * Sorts 2D renderers by height. At intervals it sets the sorting order of each renderer under this
 * object to the negated y × 100, so lower objects draw in front. It then does the same for the
 * "EventCharacter" renderer, found by name in Start. The "EventCharacterChoko" renderer gets the
 * main character's order.
 */
using UnityEngine;
using Obrivel;

/// <summary>
/// For Layer Battle
/// </summary>
public class Update2DLayer : MonoBehaviour {

    private GameObject EventChar; 
    private Renderer MainCharRenderer;
    private Renderer ChokoCharRenderer;

    /// <summary>
    /// The first refresh comes after 0.5 s, and later refreshes every updatelayertime seconds.
    /// </summary>
    float updatetime = 0.5f;
    public float updatelayertime = 0.1f;
	void Awke ()
    {
        updatetime = updatelayertime;
    }

	// Use this for initialization
	void Start () 
    {
        //add change layer code for battle mode
        EventChar = GameObject.Find("EventCharacter");
        if (EventChar)
            MainCharRenderer = EventChar.GetComponentInChildren<Renderer>();
        // chokochar change layer
        GameObject ChokoChar = GameObject.Find("EventCharacterChoko");
        if (ChokoChar)
        {
            ChokoCharRenderer = ChokoChar.GetComponentInChildren<Renderer>();
        }

	}
	
	// Update is called once per frame
	void Update () 
    {
        UpdateRenderObject();
	}

    public void UpdateRenderObject()
    {
        updatetime -= Time.deltaTime;
        if (updatetime <= 0)
        {
            updatetime = updatelayertime;
            Renderer[] Rends = this.GetComponentsInChildren<Renderer>();
            for (int i = 0, imax = Rends.Length; i < imax; i++)
            {
                Renderer rend = Rends[i];
                // y 1.234 gives 123 and an order of -123. y -0.5 gives an order of 50.
                rend.sortingOrder = Mathf.RoundToInt(rend.transform.position.y * 100) * -1;
            }
            
            if (ChokoCharRenderer)
                ChokoCharRenderer.sortingOrder = Mathf.RoundToInt(MainCharRenderer.transform.position.y * 100) * -1;

            if (MainCharRenderer)
                MainCharRenderer.sortingOrder = Mathf.RoundToInt(MainCharRenderer.transform.position.y * 100) * -1;
        }
        
    }
}
