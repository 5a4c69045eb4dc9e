/*
 * Unity component holding a single public string, which Unity serializes and shows in the
 * Inspector.
 */
using UnityEngine;

public class SaveableObject : MonoBehaviour
{
    public string prefabName;
}
