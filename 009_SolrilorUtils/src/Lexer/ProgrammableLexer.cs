using System.Collections.Generic;

namespace Solrilor.Utils.Lexer
{
	/// <summary>
	/// The rule of a ProgrammableLexer: gets the token type recorded so far (default(T) between
	/// tokens) and the character at index, may change both, and tells where tokens begin and end.
	/// </summary>
	public delegate RecordingState LexerRule<T>(ref T recState, char character, ref int index);

	/// <summary>
	/// Splits a text into tokens with a rule given as BeginRecording. Each token is the text from
	/// its start up to the index where the rule stops it; stepping index back lets the next token
	/// start with a character that ended the previous one.
	/// </summary>
	public class ProgrammableLexer<T>
	{
		public LexerRule<T> BeginRecording { get; set; }

		public List<ILexerElement<T>> Parse(string text)
		{
			List<ILexerElement<T>> elements = new List<ILexerElement<T>>();
			T state = default(T);
			int start = 0;
			for (int index = 0; index < text.Length; index++)
			{
				T previous = state;
				switch (BeginRecording(ref state, text[index], ref index))
				{
					case RecordingState.Recording:
						if (index > start)
							elements.Add(new LexerElement(previous, text.Substring(start, index - start)));
						start = index;
						break;
					case RecordingState.AddCurrentCharacterAndStopRecording:
						if (index >= start)
							elements.Add(new LexerElement(state, text.Substring(start, index - start + 1)));
						state = default(T);
						start = index + 1;
						break;
				}
			}
			if (start < text.Length)
				elements.Add(new LexerElement(state, text.Substring(start)));
			return elements;
		}

		private class LexerElement : ILexerElement<T>
		{
			public LexerElement(T tokenType, string text)
			{
				TokenType = tokenType;
				Text = text;
			}

			public T TokenType { get; private set; }

			public string Text { get; private set; }
		}
	}
}
