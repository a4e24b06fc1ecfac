/// <summary>
/// Channel numbers for Audio.ChangeAudio; they match the first values of Audio.Name.
/// </summary>
public static class AudioType {
	public const int MUSIC = 0;
	public const int GAMEPLAY = 1;
}
