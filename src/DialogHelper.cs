/*
 * Builds localized dialogs for errors, rewards and game completion. Each method looks up its
 * strings through LocalizationManager and starts UiManager's CreateDialog coroutine on this
 * component, so the component must be active when a method is called. The reward dialogs fill a
 * shared template with an amount and a word that TextUtil returns for that amount.
 */
using UnityEngine;
using UnityEngine.Events;

public class DialogHelper : MonoBehaviour
{
    /// <summary>
    /// Static access point, set in Awake. If several instances exist, the last one to wake replaces
    /// the others.
    /// </summary>
    public static DialogHelper I { get; set; }

    void Awake()
    {
        I = this;
    }

    public void NoConnectionErrorDialog()
    {
        string header = LocalizationManager.GetTextByKey("dialog_error_header");
        string message = LocalizationManager.GetTextByKey("dialog_no_internet_connection");
        string textButtonOk = LocalizationManager.GetTextByKey("dialog_ok");

        StartCoroutine( UiManager.I.CreateDialog(header, message, textButtonOk, null, null, null, false) );
    }

    public void AddHintsDialog(int amount)
    {
        string textHint = LocalizationManager.GetTextByKey("dialog_bank_add_hint");

        // Asks TextUtil for the hint word that matches amount, so the word can change with the
        // count.
        var hint = TextUtil.GetString("dialog_exchange_text_hint", amount);

        // Fills the shared template with the amount and the matching word.
        string text = string.Format(textHint, amount, hint);

        string textButtonOk = LocalizationManager.GetTextByKey("dialog_ok");

        // Uses the level_help key for the header, not the error header.
        StartCoroutine( UiManager.I.CreateDialog(LocalizationManager.GetTextByKey("level_help"), text, textButtonOk, null, null, null, false) );
    }

    public void AddGemsDialog(int amount)
    {
        string textHint = LocalizationManager.GetTextByKey("dialog_bank_add_hint");

        var gems = TextUtil.GetString("dialog_exchange_text_gems", amount);

        string text = string.Format(textHint, amount, gems);

        string textButtonOk = LocalizationManager.GetTextByKey("dialog_ok");

        // Same template as the hints dialog, but with the gems word.
        StartCoroutine( UiManager.I.CreateDialog(LocalizationManager.GetTextByKey("level_help"), text, textButtonOk, null, null, null, false) );
    }

    /// <summary>
    /// Picks the text by which values are non-zero. For example, (5, 3) gives the template filled
    /// with 5 and the hint word, followed by " + 3 " and the gems word. (0, 3) gives only the gems
    /// text, and (5, 0) gives only the hints text.
    /// </summary>
    public void AddPromoDialog(int defaultValue, int additionalValue)
    {
        string text;

        if(defaultValue != 0 && additionalValue != 0)
        {
            string textHint = LocalizationManager.GetTextByKey("dialog_bank_add_hint");

            var hint = TextUtil.GetString("dialog_exchange_text_hint", defaultValue);
            var gems = TextUtil.GetString("dialog_exchange_text_gems", additionalValue);

            text = string.Format(textHint, defaultValue, hint);
            text += " + " + additionalValue + " " + gems;
        }
        else if(defaultValue == 0 && additionalValue != 0)
        {
            string textHint = LocalizationManager.GetTextByKey("dialog_bank_add_hint");

            var gems = TextUtil.GetString("dialog_exchange_text_gems", additionalValue);

            text = string.Format(textHint, additionalValue, gems);
        }
        else 
        {
            string textHint = LocalizationManager.GetTextByKey("dialog_bank_add_hint");

            var hint = TextUtil.GetString("dialog_exchange_text_hint", defaultValue);

            text = string.Format(textHint, defaultValue, hint);
        }

        string textButtonOk = LocalizationManager.GetTextByKey("dialog_ok");

        StartCoroutine( UiManager.I.CreateDialog(LocalizationManager.GetTextByKey("dialog_level_complete_add_hint"), text, textButtonOk, null, null, null, false) );
    }

    public void NoAdErrorDialog(UnityAction action)
    {
        string header = LocalizationManager.GetTextByKey("dialog_error_header");
        string message = LocalizationManager.GetTextByKey("problems_when_user_wants_view_ad_message");
        string textButtonOk = LocalizationManager.GetTextByKey("dialog_ok");

        // Only this dialog passes a callback, in the fifth argument, so the caller can react to
        // the dialog.
        StartCoroutine( UiManager.I.CreateDialog(header, message, textButtonOk, null, action, null, false) );
    }

    public void CompleteGameDialog()
    {
        string header = LocalizationManager.GetTextByKey("all_lvl_passed_header");
        string message = LocalizationManager.GetTextByKey("all_lvl_passed_description");
        string textButtonOk = LocalizationManager.GetTextByKey("all_lvl_passed_button");

        StartCoroutine( UiManager.I.CreateDialog(header, message, textButtonOk, null, null, null, false) );
    }
}
