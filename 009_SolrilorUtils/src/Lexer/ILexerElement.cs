namespace Solrilor.Utils.Lexer
{
	/// <summary>
	/// One token found by ProgrammableLexer.
	/// </summary>
	public interface ILexerElement<T>
	{
		T TokenType { get; }

		string Text { get; }
	}
}
