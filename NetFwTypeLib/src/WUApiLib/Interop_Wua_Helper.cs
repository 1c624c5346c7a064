/*
 * Embedded COM interop interfaces for searching through the Windows Update Agent.
 * IUpdateSearcher.Search sends a criteria string and returns an ISearchResult. Its Updates
 * property holds a collection of IUpdate entries, and each entry exposes a title, a description
 * and its categories as ICategory items. TypeIdentifier with the fixed GUIDs lets these local
 * declarations stand in for the real type library types. The DispIds tie each member to the
 * matching dispatch member.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    [ComImport, GuidAttribute("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA"), TypeIdentifier]
    public interface IUpdateSearcher
    {
        /// <summary>
        /// The criteria travel as a BSTR, and the result comes back as a COM interface pointer.
        /// </summary>
        [DispId(1610743820)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISearchResult Search([In, MarshalAs(UnmanagedType.BStr)] string criteria);

        /// <summary>
        /// A read/write flag on the searcher. It has to be set before Search is called to affect
        /// that search.
        /// </summary>
        [DispId(1610743821)]
        bool Online
        {
            [DispId(1610743821)]
            get;
            [DispId(1610743821)][param: In]
            set;
        }
    }

    [ComImport(), GuidAttribute("81DDC1B8-9D35-47A6-B471-5B80F519223B"), TypeIdentifier, DefaultMember("Name")]
    public interface ICategory
    {
        /// <summary>
        /// DispId 0 marks Name as the COM default value member, which matches DefaultMember("Name")
        /// on the interface. IUpdate.Title works the same way.
        /// </summary>
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610743815)]
        string Type
        {
            [DispId(1610743815)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    [ComImport, TypeIdentifier, GuidAttribute("D40CFF62-E08C-4498-941A-01E25F0FD33C")]
    public interface ISearchResult
    {
        [DispId(1610743811)]
        UpdateCollection Updates
        {
            [DispId(1610743811)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport, GuidAttribute("6A92B07A-D821-4682-B423-5C805022CC4D"), TypeIdentifier, DefaultMember("Title")]
    public interface IUpdate
    {
        [DispId(0)]
        string Title
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610743812)]
        ICategoryCollection Categories
        {
            [DispId(1610743812)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(1610743816)]
        string Description
        {
            [DispId(1610743816)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

}   
