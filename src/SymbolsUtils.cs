/*
 * Lays words out as chains of adjacent letter bubbles on a grid and checks a player's selection
 * against the word list. InitBubbles keeps the bubbles and words in static fields, so only one
 * grid is handled at a time. SetLetterToBubble places a word by walking from a random empty cell
 * to random empty neighbours. If the word cannot be finished, ResetCollision clears the grid and
 * calls InitBubbles again, which retries the whole layout. CheckWords rebuilds words from the
 * selected bubbles by word id and, on a match, marks the cells found and reveals the matching
 * small bubbles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SymbolsUtils
{

    static List<CellBubble> Bubbles;
    static List<string> Words;

    public SymbolsUtils()
    {
    }

    /// <summary>
    /// Places every word on the grid, one word per call to SetLetterToBubble, using the word's list
    /// index as its id; a placement that reset the grid has placed every word again, so it stops.
    /// </summary>
    public static void InitBubbles(List<CellBubble> _bubbles, List<string> _wordsList) {
        Bubbles = _bubbles;
        Words = _wordsList;

        for (int i = 0; i < _wordsList.Count; i++) {
            if (!SetLetterToBubble(_wordsList[i].ToUpper(), i)) {
                return;
            }
        }
    }

    /// <summary>
    /// Returns false when the word did not fit and the grid was reset and filled again.
    /// </summary>
    private static bool SetLetterToBubble(string _text, int _wordId)
    {
        List<CellBubble> emptyCells = new List<CellBubble>();
        foreach (CellBubble cell in Bubbles) {
            if (cell.isEmpty) { 
                emptyCells.Add(cell);
            }
        }

        // No free cell left means earlier words filled the grid, so the whole layout starts over.
        if (emptyCells.Count == 0) {
            ResetCollision(Bubbles);
            return false;
        }

        // The word starts at a random empty cell; each cell it passes gets one letter, the word's
        // id and the letter's index.
        CellBubble randomNode = emptyCells[UnityEngine.Random.Range(0, emptyCells.Count)];
        char[] charText = _text.ToCharArray();

        for (int i = 0; i < _text.Length; i++) {
            randomNode.bubble.GetComponentInChildren<TextMeshProUGUI>().text = charText[i].ToString();
            randomNode.wordId = _wordId;
            // The legacy Text holds the letter's position within its word, e.g. 0 for the first
            // letter.
            randomNode.bubble.GetComponentInChildren<Text>().text = i.ToString();

            randomNode.isEmpty = false;
            randomNode.bubble.GetComponent<Image>().enabled = true;
            randomNode.bubble.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
            randomNode.bubble.GetComponentInChildren<Text>().enabled = true;

            List<CellBubble> emptyNeighbors = new List<CellBubble>();

            foreach (CellBubble node in randomNode.borderObjects) {
                if (node.isEmpty) { 
                    emptyNeighbors.Add(node);
                }
            }

            // The next letter goes to a random empty neighbour. A dead end fails the word only if
            // letters remain; e.g. for "CAT" at i = 2, Length - i is 1, so the last letter needs
            // no neighbour.
            if (emptyNeighbors.Count > 0) {
                randomNode = emptyNeighbors[UnityEngine.Random.Range(0, emptyNeighbors.Count)];
            } else if (_text.Length - i > 1) {
                ResetCollision(Bubbles);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Hides and empties every bubble, then rebuilds the layout from the stored words. After this
    /// call every word has been placed again, which is why SetLetterToBubble returns false right
    /// after it.
    /// </summary>
    private static void ResetCollision(List<CellBubble> Bubbles)
    {
        foreach (CellBubble cell in Bubbles) {
            cell.isEmpty = true;
            cell.wordId = -1;
            cell.bubble.GetComponent<Image>().enabled = false;
            cell.bubble.GetComponentInChildren<TextMeshProUGUI>().enabled = false;
            cell.bubble.GetComponentInChildren<Text>().enabled = false;
        }
        InitBubbles(Bubbles, Words);
    }

    /// <summary>
    /// For each word index, scans the selected letters in selection order and builds a run from
    /// consecutive letters carrying that word id. When the run equals the word, ignoring case,
    /// those cells are marked found and the matching small bubbles are revealed. Example: with
    /// words {"CAT", "DOG"} and a selection C, A, T from word 0, index 0 builds C, CA, CAT and
    /// matches. For index 1, every letter has id 0, so the run stays empty.
    /// </summary>
    public static void CheckWords(CellController _cellController,
                                 List<CellBubble> _selectedBubbles,
                                 List<CellSmallBubble> _smallBubbles,
                                 List<string> _words) {

        List<WordCell> resultWordList = new List<WordCell>();

        foreach (CellBubble cell in _selectedBubbles) {
            resultWordList.Add( new WordCell(cell.wordId,
                                             cell.bubble.GetComponentInChildren<TextMeshProUGUI>().text,
                                             cell));
        }

        StringBuilder buffer = new StringBuilder();
        List<CellBubble> bubbles = new List<CellBubble>();

        for (int i = 0; i < _words.Count; i++) {
            foreach (WordCell w in resultWordList) {
                if (w.indexWord == i) {

                    buffer.Append(w.letter);
                    bubbles.Add(w.cell);

                    // Compared uppercase on both sides, matching the uppercase letters written by
                    // InitBubbles.
                    if (buffer.ToString().ToUpper().Equals(_words[i].ToUpper())) {

                        _cellController.SetCellsFinded(bubbles);

                        CheckFindedSmallBubble(_smallBubbles, buffer);
                        break;
                    }
                } else {
                    // A letter from another word breaks the run, so only a contiguous selection of
                    // the word's letters can match.
                    buffer.Length = 0;
                    bubbles.Clear();
                }
            }
            // The run is cleared between word indices so a partial match never carries into the
            // next word.
            buffer.Length = 0;
            bubbles.Clear();
        }
    }

    /// <summary>
    /// Every small bubble whose word equals the matched text, ignoring case, is flagged found and
    /// has its letter texts shown, including duplicates.
    /// </summary>
    private static void CheckFindedSmallBubble(List<CellSmallBubble> _smallBubbles ,StringBuilder buffer)
    {
        foreach (CellSmallBubble smallBubbles in _smallBubbles) {
            if (smallBubbles.word.ToUpper().Equals(buffer.ToString().ToUpper())) {
                smallBubbles.isFinded = true;

                foreach (GameObject go in smallBubbles.bubble) {
                    go.GetComponentInChildren<TextMeshProUGUI>().enabled = true;
                }
            }
        }
    }
}
