using System;
using System.IO;
using System.Linq;
using HDF5;
using Xunit;

namespace Solrilor.Tests
{
    public class HDF5Tests
    {
        static readonly DateTime Start = new DateTime(2024, 5, 17, 13, 45, 10, 123, DateTimeKind.Utc);

        /// <summary>Writes a tree the way 059 writes a measurement: attributes, an appended chunked block, min/max pairs, a string.</summary>
        static void WriteTree(HDF5.File file)
        {
            file.Attributes.SetScalar("filetype", "TransAsData");
            file.Attributes.SetScalar("format", 7);
            Group block = file.Groups.OpenCreate("measurements").Groups.CreateNew("B0");
            block.Attributes.SetScalar("sampleRateHertz", 1e6);
            block.Attributes.SetScalar("triggerSample", 123456789012L);
            block.Attributes.SetScalar("startTime", Start);
            block.Attributes.SetScalar("isDual", true);
            block.Attributes.SetScalar("access", FileAccess.ReadWrite);

            var props = new StorageProperties { ChunkSize = new ulong[] { 4 }, EnableZLIBCompression = true, ZLIBCompressionLevel = 5 };
            Dataset data = block.Datasets.CreateNew("data", new Dataspace(1, Dataspace.Unlimited), typeof(float), props);
            float[] samples = Enumerable.Range(0, 10).Select(i => i * 0.5f).ToArray();
            data.SetRange(0, samples, 0, 3);
            data.SetRange(3, samples, 3, 7);
            Assert.Equal(10UL, data.Dataspace.Dimension[0]);

            Dataset minMax = block.Datasets.CreateNew("data@128", new Dataspace(new ulong[] { 0, 2 }, new[] { Dataspace.Unlimited, 2UL }),
                typeof(int), new StorageProperties { ChunkSize = new ulong[] { 4, 2 } });
            minMax.SetRange(new ulong[] { 0, 0 }, new int[,] { { -1, 1 }, { -2, 2 }, { -3, 3 } }, new int[2], new[] { 3, 2 });

            var text = new[] { "Einstellungen äöü" };
            Dataset settings = block.Datasets.CreateReplace("settings", new Dataspace(text), typeof(string));
            settings.Comment = "v2";
            settings.SetAll(text);
        }

        static void CheckTree(HDF5.File file)
        {
            Assert.Equal("TransAsData", file.Attributes.GetScalarOpt("filetype", ""));
            Assert.Equal(7, file.Attributes.GetScalarOpt("format", 0));
            Assert.Equal(-1, file.Attributes.GetScalarOpt("missing", -1));
            Group block = file.Groups["measurements"].Groups["B0"];
            Assert.Equal(1e6, block.Attributes.GetScalar<double>("sampleRateHertz"));
            Assert.Equal(123456789012L, block.Attributes.GetScalar<long>("triggerSample"));
            DateTime start = block.Attributes.GetScalar<DateTime>("startTime");
            Assert.Equal(Start, start);
            Assert.Equal(DateTimeKind.Utc, start.Kind);
            Assert.Equal("2024-05-17T13:45:10.1230000Z", block.Attributes.GetScalarOpt("startTime", ""));
            Assert.True(block.Attributes.GetScalar<bool>("isDual"));
            Assert.Equal(FileAccess.ReadWrite, block.Attributes.GetScalar<FileAccess>("access"));

            Dataset data = block.Datasets["data"];
            Assert.Equal(DatasetDataType.Float32, data.Datatype);
            Assert.Equal(10UL, data.Dataspace.Dimension[0]);
            Assert.Equal(Dataspace.Unlimited, data.Dataspace.MaxDimension[0]);
            var part = new double[6];
            data.GetRange(4, part, 1, 5);
            Assert.Equal(new[] { 0, 2, 2.5, 3, 3.5, 4 }, part);

            var minMax = new int[3, 2];
            block.Datasets["data@128"].GetRange(new ulong[] { 0, 0 }, minMax, new int[2], new[] { 3, 2 });
            Assert.Equal(new int[,] { { -1, 1 }, { -2, 2 }, { -3, 3 } }, minMax);

            Dataset settings = block.Datasets["settings"];
            var text = new string[1];
            settings.GetAll(text);
            Assert.Equal("v2", settings.Comment);
            Assert.Equal("Einstellungen äöü", text[0]);
        }

        [Fact]
        public void FileOnDiskIsWrittenAndReadBack()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "tree.tpc5");
            using (var file = new HDF5.File(path, FileMode.Create, FileAccess.ReadWrite))
                WriteTree(file);
            using (var file = new HDF5.File(path, FileMode.Open, FileAccess.Read))
                CheckTree(file);
        }

        [Fact]
        public void MemoryStreamFileIsWrittenAndReadBack()
        {
            var stream = new MemoryStream();
            using (var file = new HDF5.File(stream, false))
            {
                WriteTree(file);
                file.Flush();
                Assert.Equal(new byte[] { 0x89, (byte)'H', (byte)'D', (byte)'F' }, stream.ToArray().Take(4));
            }
            using (var file = new HDF5.File(stream, false))
                CheckTree(file);
        }

        [Fact]
        public void RemovedAndReplacedObjectsAreGoneAfterReopening()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "edit.tpc5");
            using (var file = new HDF5.File(path, FileMode.Create, FileAccess.ReadWrite))
                WriteTree(file);
            using (var file = new HDF5.File(path, FileMode.Open, FileAccess.ReadWrite))
            {
                Group measurements = file.Groups["measurements"];
                Assert.Throws<ArgumentException>(() => measurements.Groups.CreateNew("B0"));
                Group block = measurements.Groups["B0"];
                Assert.True(block.Datasets.Remove("data@128"));
                block.Datasets.CreateReplace("data", new Dataspace(2), typeof(double)).SetAll(new[] { 1.5, 2.5 });
                block.Attributes.SetScalar("sampleRateHertz", "fast");
                measurements.Groups.CreateNew("B1").Datasets.CreateNew("data", new Dataspace(1), typeof(int)).SetScalar(5);
                Assert.True(measurements.Groups.Remove("B1"));
            }
            using (var file = new HDF5.File(path, FileMode.Open, FileAccess.Read))
            {
                Assert.Equal(new[] { "B0" }, file.Groups["measurements"].Groups.Keys);
                Group block = file.Groups["measurements"].Groups["B0"];
                Assert.Equal(new[] { "data", "settings" }, block.Datasets.Keys.OrderBy(k => k));
                Assert.Equal(DatasetDataType.Float64, block.Datasets["data"].Datatype);
                Assert.Equal("fast", block.Attributes.GetScalar<string>("sampleRateHertz"));
                Assert.Throws<HDF5LibraryError>(() => block.Attributes.GetScalar<double>("sampleRateHertz"));
            }
        }

        [Fact]
        public void MissingOrForeignFileGivesTheErrorCallersCatch()
        {
            string dir = TestPaths.NewTempDirectory();
            Assert.Throws<FileNotFoundException>(() => new HDF5.File(Path.Combine(dir, "none.tpc5"), FileMode.Open, FileAccess.Read));

            string text = Path.Combine(dir, "text.tpc5");
            System.IO.File.WriteAllText(text, "not an HDF5 file");
            var error = Assert.Throws<HDF5LibraryError>(() => new HDF5.File(text, FileMode.Open, FileAccess.ReadWrite));
            Assert.Contains("signature", error.ToString());
            // the failed open released the file and left it as it was
            using (new FileStream(text, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            Assert.Equal("not an HDF5 file", System.IO.File.ReadAllText(text));
            Assert.Throws<HDF5LibraryError>(() => new HDF5.File(new MemoryStream(new byte[100]), true));
        }

        [Fact]
        public void WritingBeyondAFixedDatasetFails()
        {
            using (var file = new HDF5.File(new MemoryStream(), true))
            {
                Dataset fixedSize = file.Datasets.CreateNew("fixed", new Dataspace(4), typeof(short));
                fixedSize.SetRange(0, new short[] { 1, 2, 3, 4 }, 0, 4);
                Assert.Throws<HDF5LibraryError>(() => fixedSize.SetRange(3, new short[] { 5, 6 }, 0, 2));
                Assert.Equal(4UL, fixedSize.Dataspace.Dimension[0]);
            }
        }
    }
}
