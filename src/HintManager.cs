/*
 * Keeps the player's hint balance, read from and saved to DataManager's GameDB, and spends hints
 * by revealing hidden letters in the small answer bubbles. Start binds the counter text, waits one
 * frame and then calls InitHint, which LevelManager also calls after each level build, to rebuild
 * the hints list in reveal order. UseHint walks that list and enables the first hidden text it
 * finds, while Addhint only raises the balance.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HintManager : MonoBehaviour {
    public List<GameObject> hints;
    private int _hintCount;
    private TextMeshProUGUI _hintText;

    public static HintManager I { get; set; }

    private void Awake() {
        I = this;
        _hintCount = DataManager.I.GameDB.Hints;
    }

    private IEnumerator Start() {
        _hintText = LevelManager.I.HintText;
        HintText();
        yield return null;
        InitHint();
    }

    public void UseHint() {
        Debug.Log("GetHint()!");
        // With no hints left the bank panel opens instead, so nothing is revealed or spent.
        if (_hintCount < 1) {
            UiManager.I.OpenPanel(UiManager.I.GetPanel(PanelType.BankPanel));
            AudioManager.I.PlayAudio("UI click");
        }
        else {
            AudioManager.I.PlayAudio("Use Hint");
            // добовляем символ
            foreach (GameObject g in hints) {
                if (g == null)
                    continue;
                if (!g.GetComponentInChildren<TextMeshProUGUI>().enabled) {
                    g.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
                    _hintCount--;
                    DataManager.I.GameDB.Hints = _hintCount;
                    DataManager.I.SaveData();
                    LevelManager.I.SetUseLevelHint();
                    new SessionChange().UseHint();
                    AnaliticsManager.I.UseHint(LevelManager.I._category.id, LevelManager.I._level.number);

                    HintText();
                    break;
                }
            }
        }
    }

    public void HintText() {
        _hintText.text = _hintCount.ToString();
    }

    public void Addhint(int hint) {
        _hintCount += hint;
        DataManager.I.GameDB.Hints = _hintCount;
        DataManager.I.SaveData();
        HintText();
    }

    // запоминаем все что по порядку на маленьких кругах символы лежат, по сути нам надо только буквы
    public void InitHint() {
        int maxLenght = 0;
        int wordsLetters = 0;
        foreach (string s in LevelManager.I._words) {
            if (maxLenght < s.Length)
                maxLenght = s.Length;
            wordsLetters += s.Length;
        }

        hints = new List<GameObject>();
        for (int i = 0; i < 16; i++) {
            hints.Add(null);
        }

        int wordIndex = 0;
        // The slot for bubble i of word w is w + i*k, with k the word count. For example, with 3
        // words, word 0 fills slots 0, 3, 6 and word 1 fills 1, 4, 7, so revealing in list order
        // moves across the words before going deeper into any one of them.
        for(int k = LevelManager.I._words.Count, w=0; w<k; w++){
            CellSmallBubble cell = LevelManager.I._smallBubbles[wordIndex];

            int scale = wordIndex;
            for (int i = 0; i < cell.bubble.Count; i++) {
                if (i != 0) {      // первый раз это затычка, не надо ее скакать
                    scale = scale + k;  // LevelManager.wordsCount цифра колонок на столе
                }

                hints[scale] = cell.bubble[i];
            }

            wordIndex++;
        }
    }
}
