/*
 * Sets up a 4×9 memory-card board and runs one round. Start fills 36 slots with two copies of each
 * id 0–17, shuffles them and places copies of the template card in a grid. Cards report reveals
 * through CardRevealed, which holds up to two cards and starts the CheckMatch coroutine to score
 * them or hide them again. A countdown in FixedUpdate, or running out of actions in CheckMatch,
 * ends the round in a loss, and 18 matches end it in a win. OnGUI then shows a button that reloads
 * the scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    public const int gridRows = 4;
    public const int gridColumns = 9;
    public const float offsetX = 1.5f;
    public const float offsetY = 1.7f;
    public bool showWinScreen = false;
    public bool showLossScreen = false;

    [SerializeField] private MemoryCard originalCard;
    [SerializeField] private Sprite[] images;
    [SerializeField] private TMP_Text scoreLabel;
    [SerializeField] private TMP_Text actionsLabel;
    [SerializeField] private TMP_Text timeLabel;
    [SerializeField] private AudioSource soundSourse;
    [SerializeField] private AudioClip matchSound;
    [SerializeField] private AudioClip lossSound;
    [SerializeField] private AudioClip winSound;

    private MemoryCard firstRevealed;
    private MemoryCard secondRevealed;
    private float actions = 72f;
    private float timeRemaining = 108f;
    private float score;

    /// <summary>
    /// Stays false from the second reveal until CheckMatch clears both references, so a third card
    /// cannot join a pair that is still being checked.
    /// </summary>
    public bool canReveal
    {
        get { return secondRevealed == null; }
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    private void Start()
    {
        Cursor.visible = false;
        Vector3 startPos = originalCard.transform.position;

        // Each id 0–17 appears exactly twice, so images needs at least 18 sprites.
        int[] numbers = new int[gridRows * gridColumns];
        for (var i = 0; i < numbers.Length / 2; i++)
        {
            numbers[i] = i;
        }
        for (var i = numbers.Length / 2; i < numbers.Length; i++)
        {
            numbers[i] = i - numbers.Length / 2;
        }

        numbers = ShuffleArray(numbers);

        for (int i = 0; i < gridColumns; i++)
        {
            for (int j = 0; j < gridRows; j++)
            {
                MemoryCard card;
                // The template card already in the scene fills the first cell, and the other 35
                // cells get clones of it.
                if (i == 0 && j == 0)
                {
                    card = originalCard;
                }
                else
                {
                    card = Instantiate(originalCard);
                }

                // Cells are filled column by column, four per column; for example i = 2, j = 3
                // gives index 11, x = startPos.x + 3 and y = startPos.y − 5.1.
                int index = (i * gridRows) + j;
                int id = numbers[index];
                card.SetCard(id, images[id]);

                float posX = (offsetX * i) + startPos.x;
                float posY = -(offsetY * j) + startPos.y;
                card.transform.position = new Vector3(posX, posY, startPos.z);
            }
        }
    }

    private void FixedUpdate()
    {
        if (timeRemaining > 0)
        {
            // Time.deltaTime read inside FixedUpdate returns the fixed step, so the 108-second
            // limit counts down in fixed-update time.
            timeRemaining -= Time.deltaTime;
            timeLabel.text = string.Format("Времени: {0}", Mathf.Round(timeRemaining));
        }

        // A timeout counts as a loss only while fewer than 18 pairs are found and no end screen is
        // shown yet, so this fires once.
        if (timeRemaining <= 0 && !showWinScreen && !showLossScreen && score < (gridColumns * gridRows) / 2)
        {
            showLossScreen = true;
            GameObject.Find("Loss Screen").transform.position = new Vector3(0, 0, -10);
            soundSourse.PlayOneShot(lossSound);
        }
    }

    private int[] ShuffleArray(int[] numbers)
    {
        // Works on a copy, so the caller's array is left untouched; Random.Range with int bounds
        // excludes the upper bound, so each slot swaps with itself or a later slot.
        int[] newArray = numbers.Clone() as int[];
        for (int i = 0; i < newArray.Length; i++)
        {
            int tmp = newArray[i];
            int rand = Random.Range(i, newArray.Length);
            newArray[i] = newArray[rand];
            newArray[rand] = tmp;
        }
        return newArray;
    }

    public void CardRevealed(MemoryCard card)
    {
        if (firstRevealed == null)
        {
            firstRevealed = card;
        }
        else
        {
            secondRevealed = card;
            StartCoroutine(CheckMatch());
        }
    }

    private IEnumerator CheckMatch()
    {
        if (firstRevealed.Id == secondRevealed.Id)
        {
            score++;
            scoreLabel.text = string.Format("Счет: {0}", score);
            actions--;
            soundSourse.PlayOneShot(matchSound);
        }
        else
        {
            // A mismatched pair stays visible for half a second before both cards flip back.
            yield return new WaitForSeconds(.5f);
            firstRevealed.Unreveal();
            secondRevealed.Unreveal();
            actions--;
        }

        // Both references are cleared before the win delay, so new reveals are accepted during
        // that second.
        firstRevealed = null;
        secondRevealed = null;
        actionsLabel.text = string.Format("Попыток: {0}", actions);

        if (score >= (gridColumns * gridRows) / 2 && !showLossScreen)
        {
            yield return new WaitForSeconds(1f);
            showWinScreen = true;
            GameObject.Find("Win Screen").transform.position = new Vector3(0, 0, -10);
            soundSourse.PlayOneShot(winSound);
        }

        // Because this tests showWinScreen, a win that has already been shown takes precedence
        // over running out of actions.
        if (actions <= 0 && !showWinScreen && !showLossScreen)
        {
            showLossScreen = true;
            GameObject.Find("Loss Screen").transform.position = new Vector3(0, 0, -10);
            soundSourse.PlayOneShot(lossSound);
        }
    }

    private void OnGUI()
    {
        if (showWinScreen == true)
        {
            if (GUI.Button(new Rect(Screen.width / 2 - 110, Screen.height / 4 - 50, 220, 100), "ЭТО ПОБЕДА!\n\n\n(ткните сюда для новой партии)"))
            {
                Restart();
            }
        }

        if (showLossScreen == true)
        {
            if (GUI.Button(new Rect(Screen.width / 2 - 110, Screen.height / 4 - 50, 220, 100), "Поражение...\n\n\n(ткните сюда для новой партии)"))
            {
                Restart();
            }
        }
    }

    public void Restart()
    {
        SceneManager.LoadScene("SampleScene");
    }
}
