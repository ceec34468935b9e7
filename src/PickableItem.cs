/*
 * A gun lying in the world that the player can pick up. While the player is inside its trigger and
 * holds no gun, a prompt shows. Pressing F spawns the weapon prefab under GunPosition with this
 * pickup's ammo, marks the player as armed and removes the pickup. A pickup whose startGun is
 * false also falls under its own gravity until a downward ray finds a collider tagged Ground.
 */
using UnityEngine;
using TMPro;

public class PickableItem : MonoBehaviour
{
    public string gunName = "M16";
    public bool startGun = true;
    [SerializeField] private float groundCheckDistance;

    /// <summary>
    /// Units per second squared: after half a second of falling at a steady frame rate, the
    /// velocity is about -5.
    /// </summary>
    private float gravity = -10;
    private bool isOnGround;
    private float verticalVelocity;
    private Vector3 verticalMovement;
    public int roundsLeftGround;
    public int ammoLeftGround;

    private GameObject canvas;

    [SerializeField] private GameObject weapon;

    [SerializeField] private Transform parent;

    [SerializeField] private Collider currentOther;
    [SerializeField] private TextMeshProUGUI tmpPickUpText;
    [SerializeField] private PlyrCtrl playerController;

    void DeclareReferences()
    {
        parent = GameObject.Find("GunPosition").transform;

        canvas = GameObject.Find("NormalCanvas");

        tmpPickUpText = canvas.transform.GetChild(1).transform.GetComponent<TextMeshProUGUI>();

        playerController = GameObject.Find("{Duck Controller}").transform.GetComponent<PlyrCtrl>();
    }

    /// <summary>
    /// Re-finds the canvas, the prompt and the player by scene object names every frame, so those
    /// objects must exist under those names.
    /// </summary>
    void MainCode()
    {
        canvas = GameObject.Find("NormalCanvas");
        tmpPickUpText = canvas.transform.GetChild(1).transform.GetComponent<TextMeshProUGUI>();
        playerController = GameObject.Find("{Duck Controller}").transform.GetComponent<PlyrCtrl>();

        // The prompt logic runs only while the player has no gun; otherwise the prompt is left as
        // it is.
        if (currentOther != null && !playerController.hasGun)
        {
            tmpPickUpText.gameObject.SetActive(false);
            if (currentOther.gameObject.tag == "Player")
            {
                tmpPickUpText.gameObject.SetActive(true);
                if (Input.GetKeyDown(KeyCode.F))
                {
                    tmpPickUpText.gameObject.SetActive(false);
                    // The new gun is placed under GunPosition and takes this pickup's rounds and
                    // ammo before the pickup destroys itself.
                    GunShooting instance = Instantiate(weapon, parent).GetComponent<GunShooting>();
                    instance.roundsLeft = roundsLeftGround;
                    instance.ammoLeft = ammoLeftGround;
                    playerController.hasGun = true;
                    Destroy(gameObject);
                }
            }
        }
    }

    void groundCheck()
    {
        // The ray starts at the first child and reaches groundCheckDistance. isOnGround ends true
        // if any hit is tagged Ground; when the ray hits nothing, it keeps its last value.
        RaycastHit[] hits = Physics.RaycastAll(transform.GetChild(0).transform.position, Vector3.down, groundCheckDistance);
        for (int x = 0; x < hits.Length; x++)
        {
            if (hits[x].collider.tag == "Ground")
            {
                isOnGround = true;
                verticalVelocity = 0;
                break;
            }
            else
            {
                isOnGround = false;
            }
        }
        if (isOnGround == false)
        {
            // Velocity builds up while airborne and is reset on landing, so a later fall starts
            // from rest.
            verticalVelocity += (gravity) * Time.deltaTime;
            verticalMovement = transform.up * verticalVelocity * Time.deltaTime;
            transform.Translate(verticalMovement);
        }
    }

    void Start()
    {
        DeclareReferences();
    }

    void Update()
    {
        MainCode();
        if (startGun == false)
        {
            groundCheck();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the player is kept, so another collider entering does not replace it.
        if (other.gameObject.tag == "Player")
        {
            currentOther = other;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only the kept collider leaving hides the prompt and clears currentOther.
        if (other != currentOther)
        {
            return;
        }
        tmpPickUpText.gameObject.SetActive(false);
        currentOther = null;
    }
}
