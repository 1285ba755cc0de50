using UnityEngine;

/// <summary>
/// A menu button: its click hands it to UIGamePlayMain.OnButtonAction.
/// </summary>
public class DefaultButtonHandler : MonoBehaviour
{
	public ButtonType BtnType;

	public string DataStr;
}
