/*
 * Tests the sample COM class three ways: it runs the sample console program under mono through a
 * shell and compares its whole output line by line, calls RunWork directly with a zero and a
 * non-numeric count, and checks by reflection that each method of the source interface named in
 * ComSourceInterfacesAttribute has an event of the same name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using CSClsLib;
using Xunit;

namespace CSClsLib.Tests
{
    public class ClsSampleTests
    {
        [Fact]
        public void TestCSClsLibPrintsEachStepThenOk()
        {
            // One key on standard input, as its user gives it; the pipe is written by the shell, so
            // a process that has already ended does not fail the write.
            ProcessStartInfo start = new ProcessStartInfo("sh", "-c \"echo x | mono TestCSClsLib.exe\"");
            // The relative executable name in the shell command resolves against this directory,
            // so TestCSClsLib.exe must sit beside the test assembly.
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;

            List<string> expected = new List<string>();
            // One line per step, count 0 through 9, then the two closing lines; a missing or extra
            // line fails the comparison.
            for (int n = 0; n < 10; n++)
            {
                expected.Add("--- clsSample_eventStep: status = Hello, count = " + n);
            }
            expected.Add("Ok! Test was successfully completed!");
            expected.Add("Press any key to exit...");

            using (Process process = Process.Start(start))
            {
                // Output is read to its end before WaitForExit, so the child cannot block on a
                // full pipe.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(30000));
                // TrimEnd drops the final newline, so "a\nb\n" splits to two lines, not three with
                // an empty last one.
                Assert.Equal(expected, output.TrimEnd().Split('\n'));
            }
        }

        [Fact]
        public void RunWorkRaisesNoEventForZeroAndThrowsForNonNumericCount()
        {
            ClsSample clsSample = new ClsSample();
            int events = 0;
            clsSample.eventStep += (sender, e) => events++;

            clsSample.RunWork(new object[] { "Hi", 0 });
            Assert.Equal(0, events);

            Assert.Throws<FormatException>(() => clsSample.RunWork(new object[] { "Hi", "ten" }));
        }

        [Theory]
        [InlineData(typeof(ClsSample))]
        [InlineData(typeof(CSClsLibEx.ClsSampleEx))]
        public void EachSourceInterfaceMethodNamesAnEvent(Type type)
        {
            // COM binds a client's sink method to the event of the same name, case included.
            ComSourceInterfacesAttribute source = (ComSourceInterfacesAttribute)Attribute.GetCustomAttribute(type, typeof(ComSourceInterfacesAttribute));
            foreach (MethodInfo method in type.Assembly.GetType(source.Value).GetMethods())
            {
                // GetEvent matches names case-sensitively by default, so a sink method that
                // differs only in case fails here.
                Assert.NotNull(type.GetEvent(method.Name));
            }
        }
    }
}
