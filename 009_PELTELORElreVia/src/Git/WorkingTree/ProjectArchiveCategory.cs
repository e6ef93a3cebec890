/*
 * Presents the git working tree as one category of the project archive, shown with a localized
 * name and description and selected by default. Listing item ids, saving an item into a stream,
 * extracting it from a stream and registering the extraction-folder prompt are all forwarded to
 * ProjectArchiveService.Singleton.
 */
using PELTELOR.ElreVia.GitIntegration;
using PELTELOR.ElreVia.ProjectArchive;
using System;
using System.Collections.Generic;
using System.IO;
using TypeGuidAttribute = PELTELOR.ElreVia.Core.Components.TypeGuidAttribute;

namespace PELTELOR.ElreVia.Git.WorkingTree
{
  /// <summary>
  /// This class represents an ArchiveCategory for the Git plug-in packing and extraction.
  /// </summary>
  [TypeGuidAttribute("{9DE05B24-548D-4E4C-88B0-3FD24209FC11}")]
  public class ProjectArchiveCategory : IProjectArchiveCategory2, IProjectArchiveCategory, GitIntegration.IGitProjectArchiveService
  {
    public void RegisterExtractionTargetPromptCallback(Func<string> extractionTargetPrompt)
    {
      ProjectArchiveService.Singleton.RegisterExtractionTargetPromptCallback(extractionTargetPrompt);
    }

    public string Name
    {
      get
      {
        return Strings.GitProjectArchiveCategory_Name;
      }
    }

    public string Description
    {
      get
      {
        return Strings.GitProjectArchiveCategory_Description;
      }
    }

    public bool SelectByDefault
    {
      get
      {
        return true;
      }
    }

    public bool ExtractArchiveItem(string stProjectFilePath, string stDeviceRepositoryPath, string stLibraryRepositoryPath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler)
    {
      // The path arguments and notify handler are not passed on; the target folder comes from the
      // service's stored target or from its prompt callback.
      return ProjectArchiveService.Singleton.ExtractArchiveItem(stArchiveItemId, stream);
    }

    public bool ExtractArchiveItem(string stProjectFilePath, string stArchiveItemId, Stream stream, IExtractProjectArchiveNotifyHandler notifyHandler)
    {
      return ProjectArchiveService.Singleton.ExtractArchiveItem(stArchiveItemId, stream);
    }

    /// <summary>
    /// No body, so after the items are handled the extracted tree and the service's stored
    /// extraction target stay as they are.
    /// </summary>
    public void FinishArchiveItems(string stProjectFilePath, string stDeviceRepositoryPath, string stLibraryRepositoryPath, string[] stArchiveItemIds)
    {
    }

    public void FinishArchiveItems(string stProjectFilePath, string[] stArchiveItemIds)
    {
    }

    public string GetArchiveItemDisplayName(string stArchiveItemId)
    {
      // The service only ever lists its WORKING_TREE id, which is already readable text, so the id
      // doubles as the display name.
      return stArchiveItemId;
    }

    public IEnumerable<string> GetArchiveItemIds(int nProjectHandle)
    {
      return ProjectArchiveService.Singleton.GetArchiveItemIds(nProjectHandle);
    }

    public void SaveArchiveItem(int nProjectHandle, string stArchiveItemId, Stream stream)
    {
      ProjectArchiveService.Singleton.SaveArchiveItem(nProjectHandle, stArchiveItemId, stream);
    }
  }
}
