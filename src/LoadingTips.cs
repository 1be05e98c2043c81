/*
 * On Start, shows a random tip from the array that matches the saved "lang" value ("sp", "br" or
 * "id"). Any other or unset value uses the default tips. Each array in use needs at least one
 * entry.
 */
using UnityEngine;

public class LoadingTips : MonoBehaviour {

    public UILabel label;
    [TextArea]
    public string[] tips;
    [TextArea]
    public string[] tipsSp, tipsBr, tipsId;

	void Start () {
        GetRandomTips();
	}
	
	void GetRandomTips() {
        switch (PlayerPrefs.GetString("lang")) {
            case "sp":
                label.text = tipsSp[Random.Range(0, tipsSp.Length)];
                break;
            case "br":
                label.text = tipsBr[Random.Range(0, tipsBr.Length)];
                break;
            case "id":
                label.text = tipsId[Random.Range(0, tipsId.Length)];
                break;
            default:
                label.text = tips[Random.Range(0, tips.Length)];
                break;
        }
	}
}
