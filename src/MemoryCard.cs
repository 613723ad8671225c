using UnityEngine;

/// <summary>
/// A card of the grid: shows its back until a click turns it face up, if the controller lets it.
/// </summary>
public class MemoryCard : MonoBehaviour
{
    [SerializeField] private SceneController controller;
    [SerializeField] private Sprite cardBack;

    private Sprite image;

    public int Id { get; private set; }

    public void SetCard(int id, Sprite image)
    {
        Id = id;
        this.image = image;
    }

    public void OnMouseDown()
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer.sprite == cardBack && controller.canReveal)
        {
            renderer.sprite = image;
            controller.CardRevealed(this);
        }
    }

    public void Unreveal()
    {
        GetComponent<SpriteRenderer>().sprite = cardBack;
    }
}
