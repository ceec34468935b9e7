using UnityEngine;

/// <summary>
/// Turns a menu farmer to face the fourth child of its grandparent.
/// </summary>
public class MenuRotateFarmers : MonoBehaviour
{
    [SerializeField] private bool rotates;

    private Transform duck;

    // Start is called before the first frame update
    void Start()
    {
        if(rotates)
        {
            duck = transform.parent.parent.GetChild(3).transform;
            transform.LookAt(duck.position);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
