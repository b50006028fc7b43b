/*
 * Receives trace messages from the Exchange Web Services client, appends each accepted one to a
 * per-thread file under the common application data folder, and records it in a static dictionary
 * shared by all instances. Trace hands each message to WriteTrace, which keeps dictionary keys
 * unique, may pull out a value, rolls the file over past 10 MB and then appends. GetTraceKeys and
 * GetTraceValue read that dictionary. ExtractTrace copies a marked span of the current thread's
 * file to a separate output file, and DeleteTraceFile removes the file. Every file path comes from
 * GetTraceFilePath, so results depend on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders.Tracing
{
  partial class EwsTraceListener:Microsoft.Exchange.WebServices.Data.ITraceListener
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    static EwsTraceListener()
    {
      // Runs before traceEntries is assigned.
      InitializeRuntime();
      traceEntries=new Dictionary<string, string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeRuntime()
    {
      HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
    }

    object fileName;
    /// <summary>
    /// WriteTrace adds entries while holding a lock on this dictionary itself.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, string> traceEntries;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EwsTraceListener(string fileName)
    {
      this.fileName=fileName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetLogDirectory(string subFolder)
    {
      // The base directory is created if missing, even when a subfolder is appended below.
      string directory=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)+gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(14008);
      if(!System.IO.Directory.Exists(directory))
      {
        System.IO.Directory.CreateDirectory(directory);
      }

      // A subfolder is added only when it is non-empty and differs from the given string, and that
      // path is then created as well.
      if(!string.IsNullOrEmpty(subFolder)&&subFolder!=gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(110))
      {
        directory=directory+subFolder+gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(5226);
      }

      if(!System.IO.Directory.Exists(directory))
      {
        System.IO.Directory.CreateDirectory(directory);
      }

      return directory;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetTraceFilePath()
    {
      // Because the managed thread id is part of the name, two threads using the same fileName
      // write to different files.
      return string.Format(CultureInfo.CurrentCulture, gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53750), new object[]{GetLogDirectory(ExMixedFolders.ExMixedFoldersService.ServiceExMixedFolders.ServiceName), fileName, System.Threading.Thread.CurrentThread.ManagedThreadId});
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Trace(string traceType, string traceMessage)
    {
      try
      {
        WriteTrace(traceMessage);
      }
      catch(System.Exception ex)
      {
        // Write failures are logged and swallowed, so tracing never throws back into the EWS call
        // that raised it.
        ExMixedFolders.Logging.Logger.Log("",gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53822)+ex.Message,ExMixedFolders.Logging.Logger.loglevel.error);
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string[] GetTraceKeys()
    {
      // Returns a snapshot copy of the keys, so later additions do not change the array.
      string[] keys=new string[traceEntries.Count];
      traceEntries.Keys.CopyTo(keys, 0);
      return keys;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetTraceValue(object key)
    {
      // Throws if the key is absent, or if it is not a string.
      return traceEntries[(string)key];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string ExtractTrace(string startMarker)
    {
      // Opened before the try block, so a missing file throws here and no reader needs closing.
      System.IO.TextReader reader=System.IO.File.OpenText(GetTraceFilePath());
      System.Text.StringBuilder builder=null;
      string result;
      try
      {
        string endMarker=gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53852);
        var reading=true;
        while(reading)
        {
          string line=reader.ReadLine();
          if((object)line==null)
          {
            break;
          }

          // Each start marker found resets the builder, so the last start before the end marker
          // wins. The line is cut to begin at the marker.
          if(line.Contains(startMarker))
          {
            line=line.Substring(line.IndexOf(startMarker));
            builder=new System.Text.StringBuilder();
          }

          if(builder!=null)
          {
            // The end-marker line is kept up to and including the marker, then reading stops. With
            // no end marker, collection runs to end of file.
            if(line.Contains(endMarker))
            {
              line=line.Substring(0, line.IndexOf(endMarker)+endMarker.Length);
              reading=false;
            }

            builder.AppendLine(line);
          }
        }

        if(builder!=null)
        {
          // The same output path is overwritten on each call. Returns that path, or an empty
          // string when the start marker never appeared.
          string outputPath=string.Format(CultureInfo.CurrentCulture, gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53884), new object[]{GetLogDirectory(ExMixedFolders.ExMixedFoldersService.ServiceExMixedFolders.ServiceName), gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53900)});
          File.WriteAllText(outputPath, builder.ToString());
          result=outputPath;
        }
        else
        {
          result=string.Empty;
        }

      }
      finally
      {
        reader.Close();
      }

      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DeleteTraceFile()
    {
      // Deletion is skipped when the app domain's friendly name begins with the given prefix.
      if(AppDomain.CurrentDomain.FriendlyName.StartsWith(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(11702)))
      {
        return;
      }

      ExMixedFolders.Logging.Logger.Log("",gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53948)+GetTraceFilePath(),ExMixedFolders.Logging.Logger.loglevel.debug);
      try
      {
        // Delete failures are ignored.
        System.IO.File.Delete(GetTraceFilePath());
      }
      catch
      {
      }

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string WriteTrace(string message)
    {
      // Messages without this prefix are neither recorded nor written.
      if(!message.StartsWith(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(53984)))
      {
        return "";
      }

      string separator=gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54000);
      // The key runs through the first character of the separator. If the separator starts at
      // index 12, the key is 13 characters. If it is absent, IndexOf gives -1 and the key is
      // empty.
      string key=message.Substring(0, message.IndexOf(separator,0)+1);
      lock(traceEntries)
      {
      if(traceEntries.ContainsKey(key))
      {
        int counter=0;
        // On a collision, counters from 0 upward replace the separator until a free key is found.
        // The message is rewritten so the file text matches the stored key.
        string uniqueKey=key.Replace(separator, string.Format(CultureInfo.CurrentCulture, gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54006), new object[]{counter.ToString()}));
        while(traceEntries.ContainsKey(uniqueKey))
        {
          counter++;
          uniqueKey=key.Replace(separator, string.Format(CultureInfo.CurrentCulture, gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54006), new object[]{counter.ToString()}));
        }

        message=message.Replace(key,uniqueKey);
        key=uniqueKey;
      }

      string value=string.Empty;
      bool hasValue=(message.Contains(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54040))||message.Contains(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54066)))&&!message.Contains(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54090));
      string valueMarker=gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54138);
      if(hasValue&&message.Contains(valueMarker))
      {
        // The value is the text after valueMarker up to the first space, with the separator
        // replaced.
        value=message.Substring(message.IndexOf(valueMarker)).Replace(valueMarker,"").Replace(separator,gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(8884));
        value=value.Split(new char[]{' '})[0];
      }

      // Add cannot collide, since uniqueness was settled under the same lock.
      traceEntries.Add(key, value);
      }
      try
      {
        System.IO.FileInfo traceFile=new System.IO.FileInfo(GetTraceFilePath());
        // 10485760 bytes is 10 MB. Any earlier archive is deleted before the move. If the file
        // does not exist yet, Length throws, the empty catch absorbs it, and the first append
        // proceeds.
        if(traceFile.Length>10485760L)
        {
          string archivePath=GetTraceFilePath().Replace(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54148),gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(54160));
          File.Delete(archivePath);
          File.Move(GetTraceFilePath(),archivePath);
        }

      }
      catch
      {
      }

      // AppendAllText creates the file if needed. No newline is added to the message.
      File.AppendAllText(GetTraceFilePath(), message);
      return key;
    }

  }

}
