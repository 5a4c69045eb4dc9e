using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

/*
	Documentation: https://mirror-networking.gitbook.io/docs/guides/communications
	API Reference: https://mirror-networking.com/docs/api/Mirror.NetworkBehaviour.html
*/
public class GameEvents : NetworkBehaviour
{
}
