/*
 * Runs the built ContactsChecker program as a separate dotnet process once per InlineData row,
 * passing that row's trailing values as command-line arguments. Run captures its standard output,
 * and PrintsWhatTheJobFinds then requires the expected fragments to appear in the given order and
 * none of the absent fragments to appear at all.
 */
using System;
using System.Diagnostics;

using Xunit;

namespace ContactsChecker.Tests
{
  public class ProgramTests
  {
    // Runs the built program on the sample mailbox, as a user does, and returns what it prints.
    static string Run(string[] args)
    {
      // The working directory is the test output folder, so the relative dll path resolves there,
      // and so does the server argument, which the Redemption stub treats as a folder; only
      // standard output is redirected.
      ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
      start.ArgumentList.Add("ContactsChecker.dll");
      foreach (string arg in args) start.ArgumentList.Add(arg);
      using (Process process = Process.Start(start))
      {
        // Reading all output before WaitForExit keeps a full output pipe from blocking the child
        // process.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }

    // Each expected part ('|' between them) must be printed, in that order; no absent part may be.
    [Theory]
    [InlineData("Message Class: IPM.EnterpriseVault.Filter.Contacts\nAttr: Archive ID : 19A5D1EE5B3D3C4F8C1A2E0B5D0F7A3B11\nAttr: Retention Category : Business\n",
      "Program starting|Contacts filter|IPM.Configuration|NamedView|No EV", "0", "jdoe", "EXCH01")]
    [InlineData("Message Class: IPM.EnterpriseVault.Filter.Contacts\nAttr: Archive ID : 1C0E4A7F2D9B4E6A8B3C5D7E9F1A2B3C44\n",
      "19A5D1EE", "0", "jdoe", "EXCH01", "old CONTACTS")]
    [InlineData("Program starting|Public Folders - 0000000038A1BB1005E5101AA1BB08002B2A56C20000\nMailbox - John Doe - 0000000038A1BB1005E5101AA1BB08002B2A56C20001\nStore above is the default one\nDone listing stores|Attr: Archive ID|Got an archive ID|Attr: Retention Category|Program finished",
      "No EV", "1", "jdoe", "EXCH01")]
    [InlineData("No EV Filter Messages found", "Message Class", "0", "jdoe", "EXCH01", "Calendar")]
    [InlineData("Folder specified on command line could not be found : Tasks", "No EV", "0", "jdoe", "EXCH01", "Tasks")]
    [InlineData("nobody.xml|Exception caught.", "Message Class|No EV", "0", "nobody", "EXCH01")]
    [InlineData("*** Insufficient arguments", "Exception|No EV", "0", "jdoe")]
    public void PrintsWhatTheJobFinds(string expected, string absent, params string[] args)
    {
      string output = Run(args);
      int at = 0;
      foreach (string part in expected.Split('|'))
      {
        // Each search starts where the previous part was found, so "Program starting" must come
        // before "Contacts filter", and so on; a miss returns -1, and the failure message shows
        // the whole output.
        at = output.IndexOf(part, at);
        Assert.True(at >= 0, "Missing \"" + part + "\" in order from:\n" + output);
      }
      foreach (string part in absent.Split('|'))
      {
        // Absent parts are checked anywhere in the output, in any order.
        Assert.DoesNotContain(part, output);
      }
    }
  }
}
