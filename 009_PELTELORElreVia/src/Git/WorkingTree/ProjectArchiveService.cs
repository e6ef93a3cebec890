/*
 * Packs a project's git working tree into a zip that is copied into an archive stream, and
 * rebuilds a working tree from such a stream. Both directions go through a temporary zip file with
 * a new GUID name, which is deleted afterwards. Extraction needs a target folder. It is taken from
 * the stored ProjectArchiveExtractionTarget or, when none is stored, from the registered prompt
 * callback, and a non-empty answer is stored so that later items reuse it. A failed extraction
 * clears the stored target, so the next attempt prompts again.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace PELTELOR.ElreVia.Git.WorkingTree
{
  internal class ProjectArchiveExtractionTarget
  {
    internal ProjectArchiveExtractionTarget(string extractedWorkingTreepath)
    {
      WorkingTreePath = extractedWorkingTreepath;
    }

    internal string WorkingTreePath { get; }
  }

  public class ProjectArchiveService
  {
    private static readonly Lazy<ProjectArchiveService> s_lazyInstance = new Lazy<ProjectArchiveService>(() => new ProjectArchiveService());

    private readonly WorkingTreeService m_workingTreeService = WorkingTreeService.Singleton;
    private ProjectArchiveExtractionTarget m_projectArchiveExtractionTarget;
    private Func<string> m_extractionTargetPromptCallback;

    internal static ProjectArchiveService Singleton
    {
      get
      {
        return s_lazyInstance.Value;
      }
    }

    internal void SetProjectArchiveExtractionTarget(string sWorkingTreePath)
    {
      m_projectArchiveExtractionTarget = new ProjectArchiveExtractionTarget(sWorkingTreePath);
    }

    internal string GetProjectArchiveExtractionTarget()
    {
      return m_projectArchiveExtractionTarget?.WorkingTreePath;
    }

    internal bool HasProjectArchiveExtractionTarget
    {
      get
      {
        return m_projectArchiveExtractionTarget != null;
      }
    }

    internal void ResetProjectArchiveExtractionTarget()
    {
      m_projectArchiveExtractionTarget = null;
    }

    /// <summary>
    /// If nothing is stored and the callback returns "D:\Tree", that value is stored and returned,
    /// and the next call returns it without prompting. An empty or null answer is returned but not
    /// stored, so the next call prompts again.
    /// </summary>
    private string PromptForProjectArchiveExtractionTarget()
    {
      string extractionTarget = GetProjectArchiveExtractionTarget();
      if (string.IsNullOrEmpty(extractionTarget) && (null != m_extractionTargetPromptCallback))
      {
        extractionTarget = m_extractionTargetPromptCallback.Invoke();
      }
      if (!string.IsNullOrEmpty(extractionTarget))
      {
        SetProjectArchiveExtractionTarget(extractionTarget);
      }
      return extractionTarget;
    }

    internal void RegisterExtractionTargetPromptCallback(Func<string> extractionTargetPrompt)
    {
      m_extractionTargetPromptCallback = extractionTargetPrompt;
    }

    internal static class ArchiveItemID
    {
      internal const string WORKING_TREE = "Git Repository";
    }

    internal IEnumerable<string> GetArchiveItemIds(int nProjectHandle)
    {
      List<string> archiveItems = new List<string>();
      if (m_workingTreeService.ContainsProject(nProjectHandle))
      {
        archiveItems.Add(ArchiveItemID.WORKING_TREE);
      }
      return archiveItems;
    }

    /// <summary>
    /// A project unknown to the working-tree service writes nothing and raises no error; only a
    /// known project with an id other than WORKING_TREE throws.
    /// </summary>
    internal void SaveArchiveItem(int nProjectHandle, string stArchiveItemId, Stream stream)
    {
      if (m_workingTreeService.ContainsProject(nProjectHandle))
      {
        if (ArchiveItemID.WORKING_TREE == stArchiveItemId)
        {
          ArchiveWorkingTree(nProjectHandle, stream);
        }
        else
        {
          throw new ArgumentException("stArchiveItemId: '" + stArchiveItemId + "' is invalid.");
        }
      }
    }

    internal bool ExtractArchiveItem(string stArchiveItemId, Stream stream)
    {
      // The prompt runs before the id is checked, so an unknown id can still ask for and store a
      // target before ArgumentException is thrown.
      string workingTreePath = PromptForProjectArchiveExtractionTarget();
      if (ArchiveItemID.WORKING_TREE == stArchiveItemId)
      {
        // With no callback, or an empty or null answer, the method returns false instead of
        // throwing.
        if (string.IsNullOrEmpty(workingTreePath))
        {
          return false;
        }
        try
        {
          ExtractWorkingTree(workingTreePath, stream);
        }
        catch
        {
          // Clearing the target makes the next extraction prompt again rather than reuse the
          // folder that just failed; throw; keeps the original stack trace.
          ResetProjectArchiveExtractionTarget();
          throw;
        }
      }
      else
      {
        throw new ArgumentException("stArchiveItemId: '" + stArchiveItemId + "' is invalid.");
      }
      return true;
    }

    private void ArchiveWorkingTree(int nProjectHandle, Stream stream)
    {
      // Starts empty so the finally block skips deletion when GetZipFilePath itself threw.
      string zipFile = string.Empty;
      try
      {
        zipFile = GetZipFilePath();
        m_workingTreeService[nProjectHandle].Pack(zipFile);

        using (FileStream fileStream = AuthFile.OpenRead(zipFile))
          fileStream.CopyTo(stream);
      }
      finally
      {
        if ((!string.IsNullOrEmpty(zipFile)) && (AuthFile.Exists(zipFile)))
        {
          AuthFile.Delete(zipFile);
        }
      }
    }

    private static void ExtractWorkingTree(string stTargetWorkingTreePath, Stream stream)
    {
      string zipFile = string.Empty;
      try
      {
        zipFile = GetZipFilePath();

        // The using closes the file before RestoreWorkingTreeFromZipArchive reads it, so the
        // copied bytes are written out first.
        using (FileStream fileStream = AuthFile.OpenWrite(zipFile))
          stream.CopyTo(fileStream);

        RestoreWorkingTreeFromZipArchive(zipFile, stTargetWorkingTreePath);
      }
      finally
      {
        if ((!string.IsNullOrEmpty(zipFile)) && (AuthFile.Exists(zipFile)))
        {
          AuthFile.Delete(zipFile);
        }
      }
    }

    private static void RestoreWorkingTreeFromZipArchive(string sZipPath, string stTargetWorkingTreePath)
    {
      if (!Directory.Exists(stTargetWorkingTreePath))
        Directory.CreateDirectory(stTargetWorkingTreePath);
      FileSystemService.ExtractZipArchive(sZipPath, stTargetWorkingTreePath);
    }

    private static string GetZipFilePath()
    {
      // Each call yields a new name of the form <temp folder>\<guid>.zip inside a temp folder
      // requested under a fixed key, so packing and extraction do not reuse one file.
      return Path.Combine(((IEngine8)APEnvironment.Engine).TemporaryFileService.GetTempFolder("60F2729D-8019-40B6-B523-C63F23001A1B_GIT_TEMP_ZIP"), $"{Guid.NewGuid()}{".zip"}");
    }
  }
}
