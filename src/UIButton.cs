/*
 * Tints this object's sprite with highlightColor while the mouse is over it and resets it to white
 * on exit. On mouse release it sends targetMessage by name to targetObject through SendMessage.
 */
using UnityEngine;

public class UIButton : MonoBehaviour
{
    [SerializeField] private GameObject targetObject;
    [SerializeField] private string targetMessage;
    public Color highlightColor = Color.cyan;

    public void OnMouseEnter()
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            renderer.color = highlightColor;
        }
    }

    public void OnMouseExit()
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            renderer.color = Color.white;
        }
    }

    public void OnMouseUp()
    {
        if (targetObject != null)
        {
            targetObject.SendMessage(targetMessage);
        }
    }
}
