namespace Solrilor.Utils.Lexer
{
	/// <summary>
	/// What ProgrammableLexer does with the character just read.
	/// </summary>
	public enum RecordingState
	{
		/// <summary>A new token starts at this character; the token recorded so far is ended before it.</summary>
		Recording,
		/// <summary>The current token goes on; no token boundary at this character.</summary>
		DoNotRecordCurrentCharacter,
		/// <summary>The current token ends with this character (at index, which the rule may step back).</summary>
		AddCurrentCharacterAndStopRecording
	}
}
