using UnityEngine;

/// <summary>
/// Opens url when the widget is clicked; an empty url opens nothing.
/// </summary>
public class OpenUrlOnClick : MonoBehaviour {

	public string url;

	void OnClick ()
	{
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
}
