/*
 * Holds inspector references to a dialog's header, body and button texts, its two buttons, and a
 * modal flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogController : MonoBehaviour
{
    [Header("Text")]
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI BodyText;
    public TextMeshProUGUI ButtonOkText;
    public TextMeshProUGUI ButtonCancelText;

    [Header("Buttons")]
    public Button ButtonOk;
    public Button ButtonCancel;

    [Header("Modal")]
    public bool isModal = false;
}
