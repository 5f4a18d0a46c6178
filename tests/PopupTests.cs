/*
 * Tests drive the shared popups through the engine harness: each test launches, runs one frame,
 * opens a popup by its static call, then checks labels through Commands.Show. The two dialog tests
 * send button clicks by name and check which callbacks ran and, for the message popup, that its
 * object is gone. The overlay test steps time with RunFor to see its pulse start after fading in
 * and its object removed after Hide.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PopupTests
{
	[Fact]
	public void MessagePopupShowsItsTextAndRunsItsCallbackWhenDismissed()
	{
		Harness.Launch();
		Harness.Frames(1);
		int dismissed = 0;

		GenericPopup.Show("Title", "Message", sender => dismissed++);
		Assert.Contains("titleLabel \"Title\"", Commands.Show());
		Assert.Contains("messageLabel \"Message\"", Commands.Show());

		Commands.Execute("send MessagePopup OnDismissClick", Harness.RunFor);
		Harness.Frames(1);
		Assert.Equal(1, dismissed);
		Assert.Null(Commands.Find("MessagePopup"));
	}

	[Fact]
	public void ConfirmPopupRunsOnlyTheCallbackOfTheButtonTapped()
	{
		Harness.Launch();
		Harness.Frames(1);
		// answer starts null; C# string += treats null as empty, so the first confirm callback
		// leaves exactly "yes".
		string answer = null;

		GenericPopup.Confirm("Sure?", "Really?", sender => answer += "yes", sender => answer += "no");
		Commands.Execute("send ConfirmPopup OnConfirmClick", Harness.RunFor);
		Harness.Frames(1);
		Assert.Equal("yes", answer);

		GenericPopup.Confirm("Sure?", "Really?", sender => answer += "yes", sender => answer += "no");
		// No extra frame runs before the check; the dismiss button's callback must already have
		// appended "no" after the earlier "yes".
		Commands.Execute("send ConfirmPopup OnDismissClick", Harness.RunFor);
		Assert.Equal("yesno", answer);
	}

	[Fact]
	public void LoadingOverlayPulsesOnceItHasFadedIn()
	{
		Harness.Launch();
		Harness.Frames(1);

		LoadingOverlay.Show("Wait");
		LoadingOverlay overlay = Harness.Find<LoadingOverlay>("LoadingOverlay");
		Assert.False(overlay.pulseTween.enabled);

		// Half a second is the span after which the pulse tween is expected to be on.
		Harness.RunFor(0.5f);
		Assert.True(overlay.pulseTween.enabled);
		Assert.Equal("Wait\n", overlay.label.text);

		LoadingOverlay.Hide();
		Harness.RunFor(1f);
		Assert.Null(Commands.Find("LoadingOverlay"));
	}
}
