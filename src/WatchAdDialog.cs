/*
 * Watch-ad promo dialog. BuyPromo only writes GameDB.VideoReward into GemsText, InitDialog just
 * checks that the promo id exists, and Start, Update and CloseDialog are empty.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

public class WatchAdDialog : MonoBehaviour, IPromoDialog
{
    public TextMeshProUGUI GemsText;

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    public void BuyPromo()
    {
        GemsText.text = DataManager.I.GameDB.VideoReward.ToString();
    }

    public IEnumerator InitDialog(int id)
    {
        var model = DataManager.I.GameDB.UserPromoHolder.models.SingleOrDefault(m => m.id == id);

        if (model == null) {
            yield break;
        }
    }

    public void CloseDialog()
    {
        
    }
}
