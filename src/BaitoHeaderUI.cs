/*
 * Toggles the header image: hidden for the fever UI and shown for the default UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaitoHeaderUI : MonoBehaviour 
{
	[SerializeField] private Image headerImage;

	void Start () {
		
	}
	
	/// <summary>
	/// フィーバー時UI
	/// </summary>
	public void OnInitFeverUI()
	{
		headerImage.enabled = false;
	}

	/// <summary>
	/// デフォルトのUI
	/// </summary>
	public void OnInitDefaultUI()
	{
		headerImage.enabled = true;
	}
}
