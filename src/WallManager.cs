using System.Linq;
using Mirror;
using UnityEngine;

public class WallManager : NetworkBehaviour
{

    public GameObject linePrefab; //the wall prefab
    public GameObject doorPrefab;


    // Store whether we have already placed the first point
    private bool isPlacing = false;
    private bool _makingDoor;

    private bool place = false;

    // Store the first (starting) click position for wall creation
    private Vector3 startPoint;
    
    

    private Camera _gmCamera;
    
    private void Awake()
    {
        _gmCamera = GameObject.FindGameObjectWithTag("GMCam")?.GetComponent<Camera>();
    }
    
    
    private void Start()
    {
        if (_gmCamera == null)
        {
            Debug.Log("GMCAM NULL");
            _gmCamera = Camera.main;
        }
    }


    public override void OnStartServer()
    {
    }


    // Update is called once per frame
    void Update()
    {
        if (!isLocalPlayer) // Only allow the local player to run this
            return;

        if (Input.GetKeyDown(KeyCode.L))
        {
            place = !place;
            _makingDoor = false;
            if (!place)
            {
                isPlacing = false;
            }
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            place = !place;
            _makingDoor = true;
            if (!place)
            {
                _makingDoor = false;
                isPlacing = false;
            }
        }

        // Handle mouse clicks only while we're in "placing" mode
        if (place && Input.GetMouseButtonDown(0))
        {
            // Convert mouse positionn to world coordinates
            Vector3 mousePos = Input.mousePosition;
            mousePos.z = -_gmCamera.transform.position.z; // In 2D, set Z appropriately for the camera
            Vector3 worldPos = _gmCamera.ScreenToWorldPoint(mousePos);

            // Make sure the point is on the 2D plane if your game is strictly 2D
            // (Adjust 'worldPos.z = 0' or keep the existing z if needed.)
            worldPos.z = -0.1f;

            // If this is our very first click, store it as the start
            if (!isPlacing)
            {
                startPoint = worldPos;
                isPlacing = true;
            }
            else
            {
                // We already have a start point, so this click is the end point
                Vector3 endPoint = worldPos;

                Vector3 dir = (endPoint - startPoint);
                float distance = dir.magnitude;
                dir.Normalize();

                // Angle in degrees
                float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

                if (!_makingDoor)
                {
                    CmdCreateWall(startPoint, angle, distance);
                
                    // Finished placing the wall, so reset
                    startPoint = worldPos;
                }
                else
                {
                    CmdCreateDoor(startPoint, angle, distance);

                    // Finished placing the door, so the next click starts a new one
                    isPlacing = false;
                }
            }
        }
    }

    

    [Command]
    void CmdCreateWall(Vector3 startPosition, float angle, float distance, NetworkConnectionToClient conn = null)
    {
        // Create a "wall" that spans from startPoint to endPoint

        // Instantiate your wall prefab
        // This example assumes your prefab is a long thin "Sprite" with a sorting layer set appropriately
        GameObject newWall = Instantiate(linePrefab, startPosition, Quaternion.AngleAxis(angle - 90, Vector3.forward));

        // adjust height
        var scale = newWall.transform.localScale;
        scale.y = distance / 1.9f;
        newWall.transform.localScale = scale;

        NetworkServer.Spawn(newWall, conn);

        SaveableObject script = newWall.GetComponent<SaveableObject>();
        if (script != null)
        {
            script.prefabName = linePrefab.name;
        }
        else
        {
            Debug.Log("null saveableObject for " + linePrefab.name);
        }
    }
    
    [Command]
    void CmdCreateDoor(Vector3 startPosition, float angle, float distance, NetworkConnectionToClient conn = null)
    {
        // Create a "door" that spans from startPoint to endPoint

        // Instantiate your door prefab
        // This example assumes your prefab is a long thin "Sprite" with a sorting layer set appropriately
        GameObject newDoor = Instantiate(doorPrefab, startPosition, Quaternion.AngleAxis(angle - 90, Vector3.forward));

        // adjust height
        var scale = newDoor.transform.localScale;
        scale.y = distance / 1.9f;
        newDoor.transform.localScale = scale;

        NetworkServer.Spawn(newDoor, conn);

        SaveableObject script = newDoor.GetComponent<SaveableObject>();
        if (script != null)
        {
            script.prefabName = doorPrefab.name;
        }
        else
        {
            Debug.Log("null saveableObject for " + doorPrefab.name);
        }
    }
}
