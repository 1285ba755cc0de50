/// <summary>
/// Menu actions that a DefaultButtonHandler carries in its BtnType field.
/// </summary>
public enum ButtonType
{
	Show_CreateMap,
	Show_MapList,
	Show_MainMenuAkaBack,
	Pause,
	Resume,
	Options,
	HelpTopics,
	LoadMap,
	CreateMap
}
