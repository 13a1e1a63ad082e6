// Stand-in for the launcher's .NET plug-in API (namespace LaunchySharp), which the launcher itself
// supplies when it loads a plug-in and which cannot be had here. Interfaces only, with just the
// members that the plug-in calls or implements; a host program (see example/) implements the rest.
using System;
using System.Collections.Generic;

namespace LaunchySharp
{
    /// <summary>What the launcher calls on a plug-in.</summary>
    public interface IPlugin
    {
        uint getID();
        string getName();
        void init(IPluginHost pluginHost);
        void getLabels(List<IInputData> inputDataList);
        void getResults(List<IInputData> inputDataList, List<ICatItem> resultsList);
        void getCatalog(List<ICatItem> catalogItems);
        void launchItem(List<IInputData> inputDataList, ICatItem item);
        bool hasDialog();
        IntPtr doDialog();
        void endDialog(bool acceptedByUser);
        void launchyShow();
        void launchyHide();
    }

    /// <summary>What the launcher hands a plug-in in init.</summary>
    public interface IPluginHost
    {
        ICatItemFactory catItemFactory();
        ILaunchyPaths launchyPaths();
        uint hash(string str);
    }

    public interface ICatItemFactory
    {
        ICatItem createCatItem(string fullPath, string shortName, uint pluginId, string iconPath);
    }

    /// <summary>One entry of the launcher's result list.</summary>
    public interface ICatItem
    {
        string getShortName();
        string getFullPath();
    }

    /// <summary>One segment of what the user typed.</summary>
    public interface IInputData
    {
        string getText();
        ICatItem getTopResult();
    }

    public interface ILaunchyPaths
    {
        string getIconsPath();
    }
}
