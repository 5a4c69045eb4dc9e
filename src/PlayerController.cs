/*
 * Drives the local player's object: it picks a camera by tag, pans the Rigidbody2D by
 * right-dragging, zooms with the scroll wheel, and eases the camera after the player. Pressing P
 * turns on the dynamic light of this player's own token. The two Commands give the calling client
 * authority over every door and teleport.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class PlayerController : NetworkBehaviour
{
    public float moveSpeed = 0.1f;
    public float smoothTime = 0.3f;

    public GameObject myToken;

    private Rigidbody2D rb;
    private Vector3 velocity = Vector3.zero; // для SmoothDamp

    public Camera playerCamera;
    private Vector3 previousMousePosition;

    /// <summary>
    /// Camera choice follows this object's tag: GM uses the GMCam-tagged camera, Player uses the
    /// PlayerCam-tagged one, and any other tag uses Camera.main; this runs on every instance, not
    /// only the local player.
    /// </summary>
    void Awake()
    {
        if (tag == "GM")
        {
            playerCamera = GameObject.FindGameObjectWithTag("GMCam").GetComponent<Camera>();
        }
        else if (tag == "Player")
        {
            playerCamera = GameObject.FindGameObjectWithTag("PlayerCam").GetComponent<Camera>();
        }
        else
        {
            playerCamera = Camera.main;
        }
    }

    void Start()
    {
        // Only the local player fetches its Rigidbody2D; Update also returns early on other
        // instances, so the movement code never reaches rb there.
        if (!isLocalPlayer)
            return;

        
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(SetCameraActiveDelayed());

    }

    /// <summary>
    /// Turns the chosen camera off and back on one frame later, since yield return null waits a
    /// single frame.
    /// </summary>
    IEnumerator SetCameraActiveDelayed()
    {
        playerCamera.gameObject.SetActive(false);
        yield return null;
        playerCamera.gameObject.SetActive(true);
    }

    void Update()
    {
        if (!isLocalPlayer)
            return;

        // P scans every TokenController and compares its playerId with this player's netId as a
        // string; the first match turns on the dynamic light if a LightManager is present, then
        // returns, which also skips movement and camera updates that frame.
        if (Input.GetKeyDown(KeyCode.P))
        {
            foreach (var item in FindObjectsOfType<TokenController>())
            {
                if (item.playerId == GetComponent<NetworkIdentity>().netId.ToString())
                {
                    Debug.Log("found token that yours: " + item.name);
                    if (item.gameObject.GetComponent<LightManager>() != null)
                    {
                        Debug.Log("Manager not null on " + item.name);
                        item.gameObject.GetComponent<LightManager>().TurnOnDynamicLight();
                    }
                    else
                    {
                        Debug.Log("Manager is null on " + item.name);
                    }
                    return;
                }
                else
                {
                    Debug.Log("found token that not yours: " + item.name);
                }
            }
        }

        NormalMovment();
    }

    public void SetToken(GameObject token)
    {
        myToken = token;
    }

    /// <summary>
    /// On a left click the cursor is placed at near-clip depth and converted to world space, and a
    /// zero-length 2D raycast there returns the collider under that point.
    /// </summary>
    void CheckMouseClick()
    {
        // Проверяем, была ли нажата левая кнопка мыши
        if (Input.GetMouseButtonDown(0))  // 0 - это код для ЛКМ
        {
            // Получаем позицию курсора в экранных координатах
            Vector3 mousePos = Input.mousePosition;
            mousePos.z = playerCamera.nearClipPlane; // Устанавливаем глубину для 2D

            // Преобразуем позицию курсора в мировые координаты
            Vector3 worldPos = playerCamera.ScreenToWorldPoint(mousePos);

            // Выполняем Raycast из позиции курсора
            RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector2.zero);

            // Проверяем, если луч что-то задел
            if (hit.collider != null)
            {
                // Проверяем, есть ли у объекта тэг "Door"
                if (hit.collider.CompareTag("Door"))
                {
                    Debug.Log("Дверь");
                }
                else
                {
                    Debug.Log("Другой объект" + hit.collider.tag);
                }
            }
        }
    }


    private void NormalMovment()
    {
        // Right-drag sets velocity to the frame's mouse delta, reversed and scaled by moveSpeed,
        // so the player moves against the drag: a delta of (10, -4) with moveSpeed 0.1 gives (-1,
        // 0.4). A still mouse or released button zeroes velocity.
        if (Input.GetMouseButtonDown(1)) 
        {
            previousMousePosition = Input.mousePosition;
        }
        if (Input.GetMouseButton(1)) 
        {
            Vector3 currentMousePosition = Input.mousePosition;
            Vector3 mouseDelta = currentMousePosition - previousMousePosition;

            if (mouseDelta != Vector3.zero)
            {
                Vector2 movement = new Vector2(-mouseDelta.x, -mouseDelta.y);
                rb.velocity = movement * moveSpeed;
            }
            else
            {
                rb.velocity = Vector2.zero;
            }

          
            previousMousePosition = currentMousePosition;
        }
        else
        {
            rb.velocity = Vector2.zero;
        }

        CameraMovement();
    }


    void CameraMovement()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // Scroll is scaled by -15 and floored, so scrolling up narrows the view: 0.1 gives
            // -1.5, floored to -2, while -0.1 gives 1.5, floored to 1; the result is clamped to
            // 60–130.
            playerCamera.fieldOfView += Mathf.FloorToInt(Input.GetAxis("Mouse ScrollWheel") * -15);

            if (playerCamera.fieldOfView >= 130)
            {
                playerCamera.fieldOfView = 130;
            }
            else if (playerCamera.fieldOfView <= 60)
            {
                playerCamera.fieldOfView = 60;
            }
        }

        // The camera follows the player at z -10; velocity lives in a field because SmoothDamp
        // carries it over between frames.
        Vector3 targetPosition = new Vector3(transform.position.x, transform.position.y, -10);
        playerCamera.transform.position = Vector3.SmoothDamp(playerCamera.transform.position, targetPosition, ref velocity, smoothTime);
    }


    /// <summary>
    /// Runs on the server, where Mirror fills conn with the calling client's connection; each
    /// DoorController not already owned by that connection loses any current owner's authority and
    /// is assigned to the caller, so afterwards the caller owns all of them.
    /// </summary>
    [Command]
    public void CmdRequestDoorAuthority(NetworkConnectionToClient conn = null)
    {
        if (conn == null) return;

        foreach (var item in FindObjectsOfType<DoorController>())
        {
            NetworkIdentity networkIdentity = item.GetComponent<NetworkIdentity>();
            if (networkIdentity.connectionToClient != conn)
            {
                // Відмінюємо попереднє право на об'єкт, якщо такий, що є
                if (networkIdentity.connectionToClient != null)
                {
                    networkIdentity.RemoveClientAuthority();
                }

                // Присвоюємо право на об'єкт для поточного підключення (conn)
                networkIdentity.AssignClientAuthority(conn);
            }
        }
    }

    /// <summary>
    /// Same authority transfer as the door command, applied to every TeleportController.
    /// </summary>
    [Command]
    public void CmdRequestTeleportAuthority(NetworkConnectionToClient conn = null)
    {
        if (conn == null) return;

        foreach (var item in FindObjectsOfType<TeleportController>())
        {
            NetworkIdentity networkIdentity = item.GetComponent<NetworkIdentity>();
            if (networkIdentity.connectionToClient != conn)
            {
                // Відмінюємо попереднє право на об'єкт, якщо такий, що є
                if (networkIdentity.connectionToClient != null)
                {
                    networkIdentity.RemoveClientAuthority();
                }

                // Присвоюємо право на об'єкт для поточного підключення (conn)
                networkIdentity.AssignClientAuthority(conn);
            }
        }
    }

}
