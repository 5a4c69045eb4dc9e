using UnityEngine;
using Mirror;
using System.Collections;

public class DoorController : NetworkBehaviour
{
    [SyncVar] private bool isOpen; // Состояние дверей
    private bool isAnimating;       // Идет ли анимация
    
    public float doorSpeed = 1f; // Скорость анимации

    private Quaternion closedRotation; // Начальная ротация (закрытое состояние)
    private Quaternion openRotation;   // Ротация при открытии

    private void Start()
    {
        // Устанавливаем начальную ротацию
        closedRotation = transform.rotation;
        openRotation = closedRotation * Quaternion.Euler(0, 0, 90); // Поворот на 90° по оси Z
    }

    private void OnMouseDown()
    {
        // Проверяем, чтобы не активировать дверь, пока идет анимация
        if (!isAnimating)
        {
            CmdToggleDoor(); // Команда для переключения двери
        }
    }

    [Command(requiresAuthority = false)]
    private void CmdToggleDoor()
    {
        isOpen = !isOpen; // Инвертируем состояние двери
        RpcToggleDoor(isOpen); // Отправляем запрос на клиенты
    }

    [ClientRpc]
    private void RpcToggleDoor(bool newIsOpen)
    {
        if (!isAnimating)
        {
            StartCoroutine(ToggleDoor(newIsOpen));
        }
    }

    private IEnumerator ToggleDoor(bool targetIsOpen)
    {
        isAnimating = true; // Устанавливаем флаг анимации

        Quaternion targetRotation = targetIsOpen ? openRotation : closedRotation;
        Quaternion initialRotation = transform.rotation;

        float elapsedTime = 0f;
        while (elapsedTime < doorSpeed)
        {
            transform.rotation = Quaternion.Slerp(initialRotation, targetRotation, elapsedTime / doorSpeed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        transform.rotation = targetRotation; // Устанавливаем финальную ротацию
        isAnimating = false; // Завершаем анимацию
    }

}
