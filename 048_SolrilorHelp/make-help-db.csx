// Writes Help/help.sqlite3 (English help of a few formula and scalar functions) through the
// program's own ApplicationDatabase. Run from the repository root after the build:
//   rm -f 048_SolrilorHelp/Help/help.sqlite3 && csharp 048_SolrilorHelp/make-help-db.csx
LoadAssembly("System.Data");
LoadAssembly("System.Xml");
LoadAssembly("bin/Solrilor.Utils.dll");
LoadAssembly("bin/System.Data.SQLite.dll");
LoadAssembly("bin/Solrilor.Sqlite.dll");
LoadAssembly("bin/Solrilor.Help.dll");
using Solrilor.Help.Database;
using Solrilor.Help.Formula;
using Solrilor.Help.ScalarFunction;

static class Entry
{
    public static FunctionDescription Formula(string name, string group, string syntax, string example, string keywords, params string[] parameters)
    {
        var f = new FunctionDescription { Name = name, Group = group, Syntax = syntax, CodeExample = example, Keywords = keywords, Language = "en", ApplicationName = "Solrilor", Source = "" };
        for (int i = 0; i < parameters.Length; i += 2)
            f.ParameterDescriptions.Descriptions.Add(new ParameterDescription { FunctionDefinition = parameters[i], Description = parameters[i + 1] });
        return f;
    }

    public static ScalarfunctionDescription Scalar(string scalarId, string name, string group, string description, string keywords)
    {
        return new ScalarfunctionDescription { ScalarId = scalarId, Name = name, Group = group, Description = description, Keywords = keywords, Language = "en", ApplicationName = "Solrilor", Source = "" };
    }

    public const string Range = "Time window in seconds on the x axis of the trace; without it the whole trace (or the cursor range) is used.";
    public const string Level = "Level and hysteresis of the crossings that mark the periods; without them the mean value and a small hysteresis are used.";
}

var db = new ApplicationDatabase();
if (!db.OpenSqlite("048_SolrilorHelp/Help/help.sqlite3", true))
    throw new Exception("help.sqlite3 cannot be created");
db.SaveFunctions(new List<FunctionDescription> {
    Entry.Formula("PEAKPEAK", "Signal analysis", "PeakPeak(a [, start, end])", "; span of channel a\npp [V] = PeakPeak(a)\npp2 [V] = PeakPeak(a, 0, 0.01)", "peak, maximum, minimum, amplitude",
        "a", "The trace.", "start, end", Entry.Range),
    Entry.Formula("FREQUENCY", "Signal analysis", "Frequency(a [, start, end [, level, hysteresis]])", "f [Hz] = Frequency(a)\nf2 [Hz] = Frequency(a, 0, 0.1, 0.5, 0.05)", "frequency, period, cycle",
        "a", "A periodic trace. The result is the inverse of the mean period length.", "start, end", Entry.Range, "level, hysteresis", Entry.Level),
    Entry.Formula("TOTALHARMONICDISTORTION", "Power functions", "TotalHarmonicDistortion(a [, start, end [, level, hysteresis]])", "thd [%] = TotalHarmonicDistortion(a)", "THD, harmonics, distortion",
        "a", "A periodic trace with at least two periods. The result is the root sum square of the harmonics in percent of the fundamental.", "start, end", Entry.Range, "level, hysteresis", Entry.Level),
    Entry.Formula("+", "Operators", "a + b", "sum [V] = a + b\nshifted [V] = a + 1.5", "add, plus, sum",
        "a, b", "Numbers or traces. Two traces are added sample by sample; a number is added to every sample of a trace."),
    Entry.Formula("assignmentStatement", "Statements", "Name [Unit] = Expression", "; the result is a new trace named power\npower [W] = a * b", "assignment, result, unit",
        "Name", "Name of the result (a trace or a number).", "[Unit]", "Unit of the result, written in square brackets; it may be left out.", "Expression", "Any expression of numbers, traces, operators and functions."),
});
db.SaveScalarFunctions(new List<ScalarfunctionDescription> {
    Entry.Scalar("RMS", "RMS", "Amplitude", "Root mean square of the samples $x_1 \\ldots x_N$ between the cursors:\n\n$$X_{RMS} = \\sqrt{\\frac{1}{N}\\sum_{i=1}^{N} x_i^2}$$", "rms, root mean square, effective value"),
    Entry.Scalar("Mean", "Mean", "Amplitude", "Arithmetic mean of the samples between the cursors:\n\n$$\\bar{x} = \\frac{1}{N}\\sum_{i=1}^{N} x_i$$", "mean, average"),
    Entry.Scalar("Peak_Peak", "Peak-Peak", "Amplitude", "Difference between the maximum and the minimum between the cursors: $x_{max} - x_{min}$.", "peak, span, maximum, minimum"),
    Entry.Scalar("Frequency", "Frequency", "Time", "Inverse of the mean period length. Periods are found from the crossings of the trace through a level (with hysteresis); at least one full period must lie between the cursors.", "frequency, period"),
    Entry.Scalar("Total_Harmonic_Distortion", "Total Harmonic Distortion", "Power", "Root sum square of the harmonic amplitudes in percent of the fundamental:\n\n$$THD = \\frac{\\sqrt{\\sum_{k=2}^{n} A_k^2}}{A_1} \\cdot 100$$\n\nThe fundamental is the frequency of the detected periods (at least two); up to 50 harmonics below half the sample rate are taken into account.", "THD, harmonics, distortion"),
});
db.Dispose();
// Smaller pages keep the shipped file small.
using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=048_SolrilorHelp/Help/help.sqlite3"))
{
    connection.Open();
    new System.Data.SQLite.SQLiteCommand("PRAGMA page_size=1024; VACUUM", connection).ExecuteNonQuery();
}
print("written");
