// The game camera: ShopCharacter places it in the menu; during a race it follows the player's car.
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public static CameraFollow instace;

    public Vector3 offset = new Vector3(0, 4, -8);

    void Awake()
    {
        instace = this;
    }

    void LateUpdate()
    {
        Controller player = GameController.instace.GetPlayerController();
        if (player != null && GameAttribute.gameAttribute.isPlaying)
            transform.position = player.transform.position + offset;
    }
}
