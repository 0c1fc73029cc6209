using UnityEngine;

/// <summary>
/// The in-game message line. A message replaces the one showing, stays for Duration seconds and,
/// when autoHide is set, then fades out over FadeTime and is hidden; otherwise it stays until the
/// next message.
/// </summary>
public class IngameMessageManager : MonoBehaviour
{
	#region Functions
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void ShowMessage(string Message, float Duration = 3f, float FadeTime = 0.5f, bool autoHide = true)
	{
		MessageLabel.text = Message;
		MessageLabel.alpha = 1f;
		MessageLabel.gameObject.SetActive(true);

		ShownTime = 0f;
		MessageDuration = Duration;
		MessageFadeTime = FadeTime;
		IsAutoHide = autoHide;
	}

	private void Update()
	{
		if (!IsAutoHide || !MessageLabel.gameObject.activeSelf)
		{
			return;
		}

		ShownTime += Time.deltaTime;

		if (ShownTime >= MessageDuration + MessageFadeTime)
		{
			MessageLabel.gameObject.SetActive(false);
		}
		else if (ShownTime > MessageDuration)
		{
			MessageLabel.alpha = 1f - (ShownTime - MessageDuration) / MessageFadeTime;
		}
	}
	#endregion

	#region Vars
	public UILabel MessageLabel;

	private float ShownTime;
	private float MessageDuration;
	private float MessageFadeTime;
	private bool IsAutoHide;

	public static IngameMessageManager Instance;
	#endregion
}
