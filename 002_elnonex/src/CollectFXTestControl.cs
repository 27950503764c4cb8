using UnityEngine;

public class CollectFXTestControl : MonoBehaviour
{
    public Animator CollectDropDown;
    public Animator CollectFX;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Left click wins when both buttons go down in one frame.
        if (Input.GetMouseButtonDown(0))
        {
            // Activated first so the Appear trigger reaches a running Animator.
            CollectFX.gameObject.SetActive(true);
            CollectDropDown.SetTrigger("CoinSlideInPlay");
            CollectFX.SetTrigger("Appear");
        }
        else if (Input.GetMouseButtonDown(1))
        {
            CollectDropDown.SetTrigger("CoinSlideOutPlay");
            CollectFX.SetTrigger("Vanish");
        }

    }
}
