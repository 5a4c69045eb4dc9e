/*
 * Lets clients drag tokens with the mouse and keeps every client's copy in step through Mirror. A
 * click picks a drag mode from the object's tag and _tagName, which SetCamera sets and keys in
 * Update change. While a token is dragged, Update moves it locally each frame and sends the
 * position through a command, which relays it to all clients by RPC. On release, most tokens send
 * their final position to the server, which snaps it to a grid cell center, refreshes any
 * LightManager and broadcasts the result. Ownership, player id and color are SyncVars; the
 * server-side setters also push the first two by RPC.
 */
using Mirror;
using UnityEngine;

public class TokenController : NetworkBehaviour
{
    [SyncVar]
    public NetworkIdentity owner;
    /// <summary>
    /// Only SetOwner sets this, on the server; unlike owner it is not a SyncVar, so clients never
    /// receive it.
    /// </summary>
    public bool owned;

    [SyncVar] public string playerId;
    

    private SpriteRenderer spriteRenderer;

    [SyncVar(hook = nameof(OnColorChanged))] public Color tokenColor;

    // What Mirror's weaver makes for the SyncVar: sets it and calls its hook
    public Color NetworktokenColor
    {
        get => tokenColor;
        set { Color old = tokenColor; tokenColor = value; OnColorChanged(old, value); }
    }
    
    public GameObject _thisToken;

    private GridTest _gridManager;

    public Camera _playerCamera;
    private bool isDragging = false;
    public string _tagName;
    private Vector3 dragOffset;

    // Setting the player ID for the token
    public void SetPlayerIdForToken(string id)
    {
        // playerId is a SyncVar, so this assignment has to run on the server; the RPC below also
        // writes it directly on every client.
        playerId = id;
        RpcSetPlayerIdForToken(id);
    }
    
    [ClientRpc]
    void RpcSetPlayerIdForToken(string id)
    {
        playerId = id;
    }

    private void Awake()
    {
        // Awake runs before Start, so the camera and _tagName are chosen from the tag before any
        // click or drag reads them.
        SetCamera();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        _thisToken = this.gameObject;
        _gridManager = FindAnyObjectByType<GridTest>();
    }

    // Directly setting the owner (GM function)
    public void SetOwner(NetworkIdentity newOwner)
    {
        // _thisToken is also set here because SetOwner can run on a new object before its Start.
        _thisToken = this.gameObject;
        owner = newOwner;
        owned = true;
        // This picks the camera on the server; the RPC repeats the call on each client because the
        // camera and _tagName are local fields.
        SetCamera();

        RpcSetOwner(newOwner);
    }

    [ClientRpc]
    void RpcSetOwner(NetworkIdentity newOwner)
    {
        owner = newOwner;
        SetCamera();
    }

    // If client clicks on an available token (dragging)
    [ClientCallback]
    private void OnMouseDown()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        Debug.Log(isLocalPlayer);
        // Get current client
        if (owner != null && owner.isOwned && CompareTag("Player"))
        {
            StartDragging();
        }

        else if(CompareTag("Door"))
        {
            // SetCamera gives Door objects the _tagName "GM", so a click asks every
            // PlayerController for door authority until the D key switches _tagName to "Door".
            if (_tagName == "Door")
            {
                StartDragging();
            }else
            {
                PlayerController[] players = FindObjectsOfType<PlayerController>();
                foreach (var player in players)
                {
                    player.CmdRequestDoorAuthority(null);
                }
            }
            
        }
        else if(CompareTag("Light"))
        {
            // Lights follow the same rule: with the default "GM" a click only logs, and after the
            // X key it starts a drag.
            if (_tagName == "Light")
            {
                StartDragging();
            }else
            {
                Debug.Log("LightClicked");
            }
            
        }
        
        else if (CompareTag(_tagName))
        {
            StartDragging();
        }
        else
        {
            Debug.Log("Owner is not owned by current client or not ready to drag");
        }
    }
    
    private void StartDragging()
    {
        isDragging = true;
        // The offset keeps the grabbed point under the cursor: a token at (2, 3) with the cursor
        // at (2.5, 3) gives (-0.5, 0), so the token does not jump onto the cursor.
        dragOffset = _thisToken.transform.position - GetMouseWorldPos();
    }

    // When player stops dragging
    [ClientCallback]
    private void OnMouseUp()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        if (isDragging)
        {
            isDragging = false;

            // Map, wall and door objects are not snapped to the grid
            if (CompareTag("GMMap") || CompareTag("Wall") || CompareTag("Door"))
            {
                return;
            }
            CmdPlaceTokenInGrid(transform.position);
        }
        
        
    }

    // To realtime update the position of the object as other players are dragging it
    [ClientCallback]
    private void Update()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        if (isDragging)
        {
            // Each dragging frame moves the token locally at once and also sends a command, so the
            // server relays the position to every client, the dragger included.
            Vector3 newPosition = GetMouseWorldPos() + dragOffset;
            transform.position = newPosition;
            CmdUpdateTokenPositionRealtime(newPosition);
        }
        
        // test code start
        if(CompareTag("Player")){return;}
        // Player tokens return above, so these keys change _tagName, and with it the drag mode,
        // only on other tokens; one key press affects every such token, since each runs its own
        // Update.
        if (Input.GetKeyDown(KeyCode.E))
        {
            _tagName = "GM";
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            _tagName = "GMMap";
        }
        
        if (Input.GetKeyDown(KeyCode.W))
        {
            _tagName = "Wall";
        }
        
        if (Input.GetKeyDown(KeyCode.D))
        {
            _tagName = "Door";
        }
        
        if (Input.GetKeyDown(KeyCode.X))
        {
            _tagName = "Light";
        }
        //test code end
    }

    // Setting the main camera for each object (when it is added) based on tags.
    private void SetCamera()
    {
        // All GM-side tags map to _tagName "GM" and the GMCam camera; an object tagged GMCam must
        // exist when this runs.
        if (CompareTag("GM") || CompareTag("GMMap") || CompareTag("Wall") || CompareTag("Door") || CompareTag("Light"))
        {
            _tagName = "GM";
            _playerCamera = GameObject.FindGameObjectWithTag("GMCam").GetComponent<Camera>();
        }
        else if (CompareTag("Player"))
        {
            _tagName = "Player";
            _playerCamera = GameObject.FindGameObjectWithTag("PlayerCam").GetComponent<Camera>();
        }
        else
        {
            // Untagged objects keep their current _tagName and use Camera.main.
            _playerCamera = Camera.main;
        }
    }

    // Get the mouse world position
    private Vector3 GetMouseWorldPos()
    {
        Vector3 mousePos = Input.mousePosition;
        // Using the token's screen depth makes ScreenToWorldPoint land on the token's plane: with
        // the camera at z -10 and the token at z 0, this depth is 10.
        mousePos.z = _playerCamera.WorldToScreenPoint(_thisToken.transform.position).z;
        return _playerCamera.ScreenToWorldPoint(mousePos);
    }
    
    // Update token position on the server
    [Command]
    private void CmdUpdateTokenPositionRealtime(Vector3 newPosition)
    {
        // As a plain [Command], this needs the caller to hold authority over this object; it only
        // relays the position, with no checks or snapping.
        RpcUpdateTokenPositionRealtime(newPosition);
    }
    
    // Update position for all clients
    [ClientRpc]
    private void RpcUpdateTokenPositionRealtime(Vector3 newPosition)
    {
        transform.position = newPosition;
    }
    
    // When player stops dragging, place the token in the grid.
    // This will also update the position for all clients (command, Rpc)
    [Command]
    private void CmdPlaceTokenInGrid(Vector3 finalPosition)
    {
        // This runs on the server, so the light is refreshed there before snapping; the RPC
        // repeats the refresh on each client.
        LightManager lightManager = _thisToken.GetComponent<LightManager>();
        if (lightManager != null)
        {
            Debug.Log("updateLight  in cmd");
            lightManager.UpdateLight();
        }
        else
        {
            Debug.Log("light Manager null on  " + _thisToken.name);
        }
        
        // Snapping is done once on the server and the result is broadcast, so all clients place
        // the token in the same cell.
        Vector3 nearestCellPosition = _gridManager.GetNearestCellCenter(finalPosition); 
        RpcPlaceTokenInGrid(nearestCellPosition);
    }

    [ClientRpc]
    private void RpcPlaceTokenInGrid(Vector3 nearestCellPosition)
    {
        LightManager lightManager = _thisToken.GetComponent<LightManager>();
        if (lightManager != null)
        {
            Debug.Log("updateLight in rpc");
            lightManager.UpdateLight();
        }
        else
        {
            Debug.Log("light Manager null on  " + _thisToken.name);
        }
        transform.position = nearestCellPosition;
    }
    
    // this is a hook that is automatically called 
    private void OnColorChanged(Color oldColor, Color newColor)
    {
        // The guard skips objects without a SpriteRenderer, where Awake leaves the field null.
        if (spriteRenderer != null)
        {
            spriteRenderer.color = newColor;
        }
    }
}
