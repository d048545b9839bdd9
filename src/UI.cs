using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour
{
    public Transform uiPoint;
    public Vector2 uiOffset;

    public Sprite[] number;
    public bool showingUI;
    public bool showButtons;

    GameObject UIGraphics;
    GameObject UIButtons;
    SpriteRenderer UICoins;
    SpriteRenderer UIKeys;

    GameController gameController;

    private void Start()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        UIGraphics = transform.Find("UI_Graphics").gameObject;
        UIButtons = UIGraphics.transform.Find("UI_Buttons").gameObject;
        UICoins = UIGraphics.transform.Find("UI_Coins").GetComponent<SpriteRenderer>();
        UIKeys = UIGraphics.transform.Find("UI_Keys").GetComponent<SpriteRenderer>();

        // The player is used as the anchor only when no uiPoint was set in the inspector.
        if (uiPoint == null)
        {
            uiPoint = GameObject.FindGameObjectWithTag("Player").transform;
        }
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.I))
        {
            showingUI = true;
            showButtons = true;
        }
        else if (Input.GetKeyUp(KeyCode.E) || Input.GetKeyUp(KeyCode.I))
        {
            showingUI = false;
            showButtons = false;
        }

        UIGraphics.SetActive(showingUI);
        UIButtons.SetActive(showButtons);

        if (showingUI)
        {
            // The counts index the number array directly, so it needs one sprite for each value
            // from 0 up to the largest coin or key count.
            UICoins.sprite = number[gameController.Coins];
            UIKeys.sprite = number[gameController.Keys];
            // The panel is repositioned only while it is visible, so it rests where it was last
            // shown.
            transform.position = (Vector2)uiPoint.position + uiOffset;
        }
    }

    public void ShowUITemporarily(float secs, bool includeButtons = false)
    {
        StartCoroutine(_ShowUITemporarily(secs, includeButtons));
    }

    IEnumerator _ShowUITemporarily(float secs, bool includeButtons)
    {
        // Other writes to the flags during the wait, such as a key release or a player move, still
        // take effect. When the wait ends, both flags are set to false even if another display
        // started in the meantime.
        showingUI = true;
        showButtons = includeButtons;
        yield return new WaitForSeconds(secs);
        showingUI = false;
        showButtons = false;
    }
}
