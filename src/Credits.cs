/// <summary>
/// Text of CreditsLabel; the last line tells whether Jerry, the tutorial's character, survived.
/// </summary>
public class Credits {
	private bool jerryIsDead;

	public Credits(bool jerryIsDead) {
		this.jerryIsDead = jerryIsDead;
	}

	public string GetCredits() {
		return "Game design\nProgramming\nArt\nMusic and sound\n\n" +
			(jerryIsDead ? "Jerry did not make it. Thanks for playing" : "Jerry is still alive. Thanks for playing");
	}
}
