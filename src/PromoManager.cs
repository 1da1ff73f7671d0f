/*
 * Opens promo dialogs and polls for a day change. On start it runs PromoHelper's check when saved
 * promo models exist, and Update calls TimeUtil.DetectEnterDay on the first frame and then on
 * every 1000th frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PromoManager : MonoBehaviour {
    [Header("Promo Panels")]
    public List<GameObject> PromoPanels;
    public static PromoManager I { get; set; }

    // для подсчета для проверки уровней
    public static int levelComplete = 0;

    private int _count;
    private int _countRepeatFrameLimit = 1000;

    void Awake() {
        I = this;
    }

    private void Start() {
        CheckPromo();
    }

    private void Update() {
        if (_count % _countRepeatFrameLimit == 0) {
            TimeUtil.DetectEnterDay();
        }
        _count++;
    }

    public void CheckPromo() {
        if (DataManager.I.GameDB.UserPromoHolder.models.Count > 0) {
            PromoHelper.I.CheckPromo();
        }
    }

    public void OpenPromoPanel(PromoItemModel model) {
        StartCoroutine(OpenPanel(model));
    }

    /// <summary>
    /// Waits one frame, picks the panel whose tag equals model.screenName, starts its IPromoDialog
    /// setup with the model id and shows it. Single throws unless exactly one panel has that tag.
    /// </summary>
    private IEnumerator OpenPanel(PromoItemModel model) {
        yield return null;
        Debug.Log("--- model.screenName: " + model.screenName);
        GameObject open = PromoPanels.Single(p => p.tag == model.screenName);
        StartCoroutine(open.GetComponent<IPromoDialog>().InitDialog(model.id));
        UiManager.I.ShowDialogPanel(open);
    }
}
