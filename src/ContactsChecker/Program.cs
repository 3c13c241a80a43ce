/*
 * Logs on to an Exchange mailbox through a Redemption RDOSession, picks the contacts folder or a
 * same-level folder named on the command line, and prints the named properties of hidden messages
 * whose message class starts with "IPM.ENTERPRISEVAULT.FILTER". CheckCommandLineValues must run
 * first, because it fills the static fields that Main and GetStore read. GetStore walks the
 * logged-on session's stores and records the default store's entry ID.
 */
using System;

using Redemption;

namespace ContactsChecker
{
  class Program
  {
    public static bool debugmode = false;
    public static bool foundEVMessage = false;
    /// <summary>
    /// Created and logged on in Main before GetStore reads it; calling GetStore earlier would
    /// dereference null.
    /// </summary>
    public static RDOSession session;
    /// <summary>
    /// Set by GetStore to the entry ID of the last store flagged Default; stays null if none is.
    /// </summary>
    public static string g_StoreID;
    public static string g_mbx;
    public static string g_exch_server;
    /// <summary>
    /// An empty string means no folder override, so the default contacts folder is used.
    /// </summary>
    public static string g_folderName = "";
    static void Main(string[] args)
    {
      // Bad arguments end the run before any session is created.
      if (!CheckCommandLineValues(args)) return;

      if (debugmode) doutput("Program starting\n\n");

      session = new RDOSession();

      try
      {
        session.LogonExchangeMailbox(g_mbx, g_exch_server);
      }
      catch (Exception e)
      {
        // A failed logon stops the run here; nothing after it works without a logged-on session.
        Console.WriteLine("{0} Exception caught.", e);
        return;
      }

      GetStore();

      RDOFolder olContactsFolder = session.GetDefaultFolder(rdoDefaultFolders.olFolderContacts);

      if (debugmode)
        doutput("Got the contacts folder");
      
      if (g_folderName!="")
      {
        if (debugmode) doutput("Overriding by command line folder name");
        // Only direct children of the contacts folder's parent are searched, not nested folders.
        RDOFolder olPrimaryMbxFolder = olContactsFolder.Parent;
        bool foundFolder = false;
        foreach (RDOFolder olCurrentFolder in olPrimaryMbxFolder.Folders)
        {
          // The comparison ignores case; the loop does not break, so if several folders match, the
          // last one wins.
          if (olCurrentFolder.Name.ToUpper() == g_folderName.ToUpper())
          {
            if (debugmode) doutput("Found the folder : " + olCurrentFolder.Name);
            foundFolder = true;
            olContactsFolder = olCurrentFolder;
          }
        }
        if (!foundFolder)
        {
          Console.WriteLine("Folder specified on command line could not be found : " + g_folderName);
          return;
        }
         
      }

      if (debugmode) doutput("About to check all the hidden messages");
      foundEVMessage = false;
      // Now we have the folder we can work with the hidden messages 
      foreach (RDOMail olHM in olContactsFolder.HiddenItems)
      {
        if (debugmode) doutput("Processing a hidden message");
        // The length check comes first because Substring(0,26) throws on a shorter class.
        if (olHM.MessageClass.Length>=26 && (olHM.MessageClass.ToUpper().Substring(0,26) == "IPM.ENTERPRISEVAULT.FILTER"))
        {
          foundEVMessage = true;
          Console.WriteLine("Message Class: " + olHM.MessageClass);

          if (debugmode) doutput("This is an EV hidden message according to the message class");
          
          MAPIUtils mapiUtils =
            new MAPIUtils();
          if (debugmode) doutput("We got MAPIUtils created");

          PropList propList =
            mapiUtils.HrGetPropList(olHM, true);

          if (debugmode) doutput("We called HrGetPropList");

          SafeMailItem olSafeMail =
            new SafeMailItem();

          olSafeMail.Item = olHM;

          if (debugmode) doutput("We got a SafeMailItem");

          if (debugmode) doutput("About to loop through " + propList.Count + " properties on the message");
          // PropList is indexed from 1 to Count, not from 0.
          for (int i = 1; i <= propList.Count; i++)
          {
            if (debugmode) doutput("-------------------------------\nProperty : " + i);
            int lPropTag = propList[i];
            if (debugmode) doutput("Got lPropTag : " + lPropTag + " in hex that is : " + String.Format("{0:X8}", lPropTag));
            var vProperty = olSafeMail[lPropTag];
            if (debugmode) doutput("Got vProperty : " + vProperty);
            MAPITags ptag =
              (MAPITags)propList[i];
            if (debugmode) doutput("Got ptag : " + ptag);
            // need to print straight away the named properties so we use this compare
            if ((lPropTag & 0x80000000) == 0x80000000)
            {
              // Reached only for tags with the top bit set, i.e. property IDs 0x8000 and up, the
              // named range; e.g. 0x8012001F passes, 0x0037001F is skipped. GetNamesFromIDs maps
              // the tag back to its name.
              var vID = mapiUtils.GetNamesFromIDs(olSafeMail, lPropTag).ID;
              if (debugmode) doutput("Got vID : " + vID);

              Console.WriteLine("Attr: " + vID + " : " + vProperty.ToString());
              // This match only adds debug output; the value was already printed above.
              if (vID.ToString().Contains("Archive ID"))
              {
                if (debugmode) doutput("Got an archive ID");
                if (debugmode) doutput("Found default archive ID: " + vProperty.ToString());
              }
            }
          }
        }
      }
      if (debugmode) doutput("Done listing hidden message attributes");
      
      if (debugmode)
        doutput("Program finished");

      // The flag is reset before the scan and set by any matching hidden message.
      if (!foundEVMessage)
      {
        Console.WriteLine("No EV Filter Messages found");
      }

    }


    public static void GetStore()
    {
      if (debugmode)
        doutput("Listing Stores");
        
      foreach (RDOStore olStore in session.Stores)
      {
        if (debugmode)
          doutput(olStore.Name + " - " + olStore.EntryID);
        if (olStore.Default == true)
        {
          if (debugmode)
            doutput("Store above is the default one");
          g_StoreID = olStore.EntryID;
        }
      }
      if (debugmode)
        doutput("Done listing stores\n\n");
    }

    public static bool CheckCommandLineValues(string[] args)
    {
      // Three or four arguments are accepted; the same message appears when there are too many.
      if ((args.Length < 3) || (args.Length> 4))
      {
        doutput("\n\n*** Insufficient arguments, need mode (1 or 0), name of mailbox followed by name of Exchange Server ***\n\n");
        return false;
      }
      else
      {
        // int.Parse throws on a non-numeric mode; zero or negative values leave debug mode off.
        int num = int.Parse(args[0]);
        if (num > 0)
        {
          debugmode = true;
        }
      }
      g_mbx = args[1];
      g_exch_server = args[2];
      if (args.Length == 4)
      {
        g_folderName = args[3];
      }
      return true;
    }

    /// <summary>
    /// Writes unconditionally; callers check debugmode themselves, except for the argument error
    /// message.
    /// </summary>
    public static void doutput(string t)
    {
      Console.WriteLine(t);
    } 
  }
}
