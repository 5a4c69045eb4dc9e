using UnityEngine;
using Mirror;

public class FinalMinigame : NetworkBehaviour
{
    public TeleportController teleportController;

    private void OnMouseDown()
    {
        // Симуляция прохождения мини-игры
        OnMiniGameComplete(true);
        Debug.Log("Clicked teleport");
    }

    public void OnMiniGameComplete(bool success)
    {
        if (success)
        {
            // Получаем ссылки на все объекты игроков (экземпляры PlayerController)
            PlayerController[] players = FindObjectsOfType<PlayerController>();
            foreach (var player in players)
            {
                // Освобождаем управление объектом игрока
                player.CmdRequestTeleportAuthority(null);
            }
            // Запускаем телепортацию всех жетонов
            teleportController.CmdTeleportTokens();
        }
        else
        {
            Debug.Log("Mini-game failed");
        }
    }
}
