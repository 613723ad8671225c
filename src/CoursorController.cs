using UnityEngine;

/// <summary>
/// Moves this sprite to follow the mouse each frame, standing in for the system cursor.
/// </summary>
public class CoursorController : MonoBehaviour
{
    private SpriteRenderer cursorSprite;
    public float deltaX = 0;
    public float deltaY = 0;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        cursorSprite = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 mouse = Input.mousePosition;
        // Offsets are added in screen pixels; near-clip depth keeps the sprite in front of the
        // camera.
        cursorSprite.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(mouse.x + deltaX, mouse.y + deltaY, Camera.main.nearClipPlane));
    }
}
