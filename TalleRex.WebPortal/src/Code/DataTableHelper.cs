/*
 * Collects the pieces of one data table cell and turns them into a cell model. Each Add method
 * creates one typed cell item and may pass it to a callback through a matching configuration
 * builder, which sets more fields on that same item. It then appends the item to a private list
 * and returns the helper so calls chain. AddIf branches inside a chain, WithCssClass and Nowrap
 * set options for the whole cell, and Build wraps the list with those options. The builder classes
 * at the end extend the tooltip builder with image and async data options.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Code
{
  /// <summary>
  /// Fluent builder for the items of one data table cell; items keep the order they were added in.
  /// </summary>
  public class DataTableHelper
  {
    /// <summary>
    /// Every Add method appends exactly one item here, so the count equals the number of Add calls
    /// made; AddIf adds whatever its chosen callback adds.
    /// </summary>
    private readonly List<PageDataTableCellItem> _items = new List<PageDataTableCellItem>();

    /// <summary>
    /// AddNewLine and AddNbsp take no configuration and add a marker item with no fields set.
    /// </summary>
    public DataTableHelper AddNewLine()
    {
      this._items.Add(new PageDataTableBRCellItem());
      return this;
    }
    public DataTableHelper AddNbsp()
    {
      this._items.Add(new PageDataTableNbspCellItem());

      return this;
    }
    /// <summary>
    /// The icon item is set up through the tooltip builder when a configuration is given.
    /// </summary>
    public DataTableHelper AddIcon(string classIcon, string color = null, Action<DataTableTooltipConfigurationBulder> configuration = null)
    {
      var item = new PageDataTableIconCellItem()
      {
        Color = color,
        ClassIcon = classIcon
      };

      // The configuration is optional here; without it the icon carries only its class and colour,
      // and the colour stays null when omitted.
      if (configuration != null)
      {
        var builder = new DataTableTooltipConfigurationBulder(item);
        // The callback runs before the item is appended, so everything it sets is already on the
        // item when it enters the list; the builder is not kept afterwards.
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The paragraph builder also gets this helper, and the configuration is required here, as null
    /// would throw.
    /// </summary>
    public DataTableHelper AddParagraf(Action<DataTableParagrafConfigurationBuilder> configuration)
    {
      var item = new PageDataTableParagrafCellItem{  };
      var builder = new DataTableParagrafConfigurationBuilder(item, this);
      configuration(builder);
      
      // The paragraph is appended only after the callback returns, so any items the callback adds
      // through the helper it was given land in the list before the paragraph.
      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The input is added even without a configuration, holding only name and value.
    /// </summary>
    public DataTableHelper AddInput(string name, string value, Action<DataTableInputConfigurationBuilder> configuration)
    {
      var item = new PageDataTableInputCellItem
      {
        Name = name,
        Value = value
      };

      if (configuration != null)
      {
        var builder = new DataTableInputConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// AddRowCommand and AddRowButtonCommand follow the AddInput pattern: command and argument are
    /// set first, the configuration may be null, and each builder adds only a confirmation string
    /// on top of child lines.
    /// </summary>
    public DataTableHelper AddRowCommand(string command, string argument, Action<DataTableRowCommandConfigurationBuilder> configuration)
    {
      var item = new PageDataTableRowCommandCellItem
      {
        Command = command,
        Argument = argument
      };

      if (configuration != null)
      {
        var builder = new DataTableRowCommandConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    public DataTableHelper AddRowButtonCommand(string command, string argument, Action<DataTableRowButtonCommandConfigurationBuilder> configuration)
    {
      var item = new PageDataTableRowButtonCommandCellItem
      {
        Command = command,
        Argument = argument
      };

      if (configuration != null)
      {
        var builder = new DataTableRowButtonCommandConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The src argument is stored as the item's Link, not as a Src field; the modal builder can
    /// also set Method.
    /// </summary>
    public DataTableHelper AddModalLink(string src, Action<DataTableModalLinkConfigurationBuilder> configuration)
    {
      var item = new PageDataTableModalLinkCellItem
      {
        Link = src
      };

      if (configuration != null)
      {
        var builder = new DataTableModalLinkConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The action link starts with nothing set, so with a null callback a bare action link item is
    /// still added; its parameters come only from WithParam calls in the callback.
    /// </summary>
    public DataTableHelper AddActionLink(Action<DataTableActionLinkConfigurationBuilder> configuration)
    {
      var item = new PageDataTableActionLinkCellItem();

      if (configuration != null)
      {
        var builder = new DataTableActionLinkConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// Likewise the JS link item has no function unless the callback calls WithJsFunc.
    /// </summary>
    public DataTableHelper AddJsLink(Action<DataTableJsLinkConfigurationBuilder> configuration)
    {
      var item = new PageDataTableJsLinkCellItem();

      if (configuration != null)
      {
        var builder = new DataTableJsLinkConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The comment is HTML-encoded before it is stored, so markup in it is shown as text.
    /// </summary>
    public DataTableHelper AddPopover(string comment, Action<DataTablePopoverConfigurationBuilder> configuration)
    {
      var item = new PageDataTablePopoverCellItem
      {
        Comment = HttpUtility.HtmlEncode(comment)
      };

      // The popover builder can only add child text and image lines under the encoded comment.
      if (configuration != null)
      {
        var builder = new DataTablePopoverConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);
      return this;
    }
    /// <summary>
    /// The async adders only record Src and IsBootstrap, plus OnlyColumnLoad for image and text;
    /// nothing here makes a request to Src.
    /// </summary>
    public DataTableHelper AddAsyncSpaceUsages(string src, Action<DataTableSpaceUsagesAsyncConfigurationBuilder> configuration = null, bool isBootstrap = false)
    {
      var item = new PageDataTableAsyncSpaceUsagesCellItem
      {
        Src = src,
        IsBootstrap = isBootstrap
      };

      if (configuration != null)
      {
        var builder = new DataTableSpaceUsagesAsyncConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The driver letter builder derives from the image builder, so this cell can take alt text, a
    /// click handler and a tooltip as well as data entries.
    /// </summary>
    public DataTableHelper AddAsyncDriverLetter(string src, Action<DataTableDriverLetterAsyncConfigurationBuilder> configuration = null, bool isBootstrap = false)
    {
      var item = new PageDataTableAsyncDriverLetterCellItem
      {
        Src = src,
        IsBootstrap = isBootstrap
      };

      if (configuration != null)
      {
        var builder = new DataTableDriverLetterAsyncConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// The tags builder derives only from the tooltip builder, so it offers tooltip, CSS class and
    /// data entries but no image options.
    /// </summary>
    public DataTableHelper AddAsyncTags(string src, Action<DataTableTagsAsyncConfigurationBuilder> configuration = null, bool isBootstrap = false)
    {
      var item = new PageDataTableAsyncTagsCellItem
      {
        Src = src,
        IsBootstrap = isBootstrap
      };

      if (configuration != null)
      {
        var builder = new DataTableTagsAsyncConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// OnlyColumnLoad can be set only on the async image and async text cells.
    /// </summary>
    public DataTableHelper AddAsyncImage(string src, Action<DataTableImageAsyncConfigurationBuilder> configuration = null, bool isBootstrap = false, bool onlyColumnLoad = false)
    {
      var item = new PageDataTableAsyncImageCellItem
      {
        Src = src,
        IsBootstrap = isBootstrap,
        OnlyColumnLoad = onlyColumnLoad
      };

      if (configuration != null)
      {
        var builder = new DataTableImageAsyncConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// Text starts empty for the async cell.
    /// </summary>
    public DataTableHelper AddAsyncText(string src, Action<DataTableTextAsyncConfigurationBuilder> configuration = null, bool isBootstrap = false, bool onlyColumnLoad = false)
    {
      var item = new PageDataTableAsyncTextCellItem
      {
        Src = src,
        Text = "",
        IsBootstrap = isBootstrap,
        OnlyColumnLoad = onlyColumnLoad
      };

      if (configuration != null)
      {
        var builder = new DataTableTextAsyncConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    public DataTableHelper AddImage(string src, Action<DataTableImageConfigurationBuilder> configuration = null)
    {
      // A plain image; its builder can set alt text, HideEmptySet with its set name, a click
      // handler and a tooltip.
      var item = new PageDataTableImageCellItem
      {
        Src = src
      };

      if (configuration != null)
      {
        var builder = new DataTableImageConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// Text is HTML-encoded by default; pass encodeText false only for text that must be rendered
    /// as markup. bold shows the text in bold.
    /// </summary>
    public DataTableHelper AddText(string text, Action<DataTableTooltipConfigurationBulder> configuration = null, bool encodeText = true, bool bold = false, bool wrap = false, bool link = false, bool lineBreak = false, bool ntWrap = false, bool toolTip = false)
    {
      // Encoding happens before the flags below, so the bold tags added next remain markup even
      // for encoded text: "a<b" with bold gives "<b>a&lt;b</b>".
      var item = new PageDataTableTextCellItem
      {
        Text = encodeText ? HttpUtility.HtmlEncode(text) : text
      };
      if (bold)
        item.Text = "<b>" + item.Text + "</b>";
      // wrap: the text may break over lines (Bootstrap text-wrap); link: shown in the link colour (text-primary), as the row's link
      // cells are (the passwords and domains tables pass them).
      if (wrap)
        item.CssClassBuilder.Append(" text-wrap");
      // Each flag appends its class with a leading space whatever the builder already holds, so
      // wrap plus link gives " text-wrap text-primary".
      if (link)
        item.CssClassBuilder.Append(" text-primary");
      // lineBreak: a long word may break anywhere (text-break); ntWrap: the text stays on one line (text-nowrap); toolTip: the
      // whole text is its tooltip too, for a cell that cuts it (the location, device and user tables pass them).
      if (lineBreak)
        item.CssClassBuilder.Append(" text-break");
      if (ntWrap)
        item.CssClassBuilder.Append(" text-nowrap");
      // The tooltip copies the final Text, so it carries the encoding and any <b> tags from above;
      // a WithTooltip call in the callback then replaces it with a separately encoded value.
      if (toolTip)
        item.Tooltip = item.Text;

      // The callback runs after the flags, so its WithCssClass adds to the classes already
      // appended.
      if (configuration != null)
      {
        var builder = new DataTableTooltipConfigurationBulder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    public DataTableHelper AddLink(string url, Action<DataTableLinkConfigurationBuilder> configuration = null)
    {
      // The url is stored as Link; the link builder adds the disabled and new-window flags and
      // child lines.
      var item = new PageDataTableLinkCellItem
      {
        Link = url
      };

      if (configuration != null)
      {
        var builder = new DataTableLinkConfigurationBuilder(item);
        configuration(builder);
      }

      this._items.Add(item);

      return this;
    }
    /// <summary>
    /// Unlike most adders, the configuration is required and a null one throws.
    /// </summary>
    public DataTableHelper AddDropdown(string name, Action<DataTableDropdownConfigurationBuilder> configuration)
    {
      var item = new PageDataTableDropdownCellItem
      {
        Name = name
      };

      var builder = new DataTableDropdownConfigurationBuilder(item);
      configuration(builder);

      this._items.Add(item);

      return this;
    }

    /// <summary>
    /// With a false condition and no else, nothing runs. Both callbacks receive this same helper,
    /// so the items they add go straight into this cell.
    /// </summary>
    public DataTableHelper AddIf(bool condition, Action<DataTableHelper> act, Action<DataTableHelper> @else = null)
    {
      if (condition)
      {
        act(this);
      }
      else if (@else != null)
      {
        @else(this);
      }
      return this;
    }

    /// <summary>
    /// Nowrap and CssClass apply to the whole cell and are read only by Build, so they can be set
    /// at any point before it.
    /// </summary>
    public bool Nowrap { get; set; }
    public string CssClass { get; set; }

    public DataTableHelper WithCssClass(string @class)
    {
      // This replaces CssClass instead of appending to it, unlike the item builders' WithCssClass.
      CssClass = @class;
      return this;
    }


    /// <summary>
    /// The model receives the same item list rather than a copy, so adding items after Build still
    /// changes the built model.
    /// </summary>
    public PageDataTableCellModel Build()
    {
      return new PageDataTableCellModel() { Items = this._items, Nowrap = Nowrap, CssClass = CssClass};
    }

    /// <summary>
    /// True when no items have been added; an AddIf whose chosen callback adds nothing leaves it
    /// true.
    /// </summary>
    public bool IsEmpty => this._items == null || this._items.Count == 0;

    /// <summary>
    /// The isEncoded form that some data tables call: isEncoded is encodeText.
    /// </summary>
    public DataTableHelper AddText(string text, bool isEncoded)
    {
      // This overload needs no default arguments, so a call AddText(text, true) binds here as
      // encoding and not to the isTruncated overload. Truncation needs a third argument or a named
      // isTruncated.
      return AddText(text, null, encodeText: isEncoded);
    }

    /// <summary>
    /// Only maps the parameter name; every other flag of the full AddText keeps its default.
    /// </summary>
    public DataTableHelper AddText(string text, Action<DataTableTooltipConfigurationBulder> configuration, bool isEncoded)
    {
      return AddText(text, configuration, encodeText: isEncoded);
    }

    /// <summary>
    /// The isTruncated form the storage migration tables call: the text is cut to the cell's width (the
    /// Bootstrap text-truncate class).
    /// </summary>
    public DataTableHelper AddText(string text, bool isTruncated, bool encodeText = true)
    {
      // The text item is added first and then reached as the last list entry, which is the one
      // just added: "abc" with isTruncated true gets " text-truncate" appended to its class.
      AddText(text, null, encodeText);
      if (isTruncated)
        this._items[this._items.Count - 1].CssClassBuilder.Append(" text-truncate");
      return this;
    }
  }

  /// <summary>
  /// Image options built on the tooltip builder; each setter casts the stored item to the image
  /// cell type.
  /// </summary>
  public class DataTableImageConfigurationBuilder : DataTableTooltipConfigurationBulder
  {
    public DataTableImageConfigurationBuilder(PageDataTableImageCellItem item) : base(item) { }

    public DataTableImageConfigurationBuilder WithAlt(string alt)
    {
      ((PageDataTableImageCellItem)this._item).Alt = alt;
      return this;
    }

    /// <summary>
    /// The flag and the set name are always written together in one call.
    /// </summary>
    public DataTableImageConfigurationBuilder HideEmptySet(bool hide, string setName)
    {
      ((PageDataTableImageCellItem)this._item).HideEmptySet = hide;
      ((PageDataTableImageCellItem)this._item).SetName = setName;

      return this;
    }

    /// <summary>
    /// The handler string is stored as given, with no encoding, unlike WithTooltip.
    /// </summary>
    public DataTableImageConfigurationBuilder OnClick(string onClick)
    {
      ((PageDataTableImageCellItem)this._item).OnClick = onClick;

      return this;
    }
  }

  /// <summary>
  /// WithData casts the item to the async image type, so this builder must be given an async image
  /// item or the cast throws.
  /// </summary>
  public class DataTableImageAsyncConfigurationBuilder : DataTableImageConfigurationBuilder
  {
    public DataTableImageAsyncConfigurationBuilder(PageDataTableImageCellItem item) : base(item) { }

    /// <summary>
    /// Dictionary Add throws if the key is already present.
    /// </summary>
    public DataTableImageAsyncConfigurationBuilder WithData(string key, string value)
    {
      ((PageDataTableAsyncImageCellItem)this._item).Data.Add(key, value);
      return this;
    }
  }

  public class DataTableTextAsyncConfigurationBuilder : DataTableImageConfigurationBuilder
  {
    /// <summary>
    /// This builder derives from the image builder, so its async text item must also be an image
    /// cell item, and Alt and OnClick are open to it.
    /// </summary>
    public DataTableTextAsyncConfigurationBuilder(PageDataTableAsyncTextCellItem item) : base(item) { }

    /// <summary>
    /// Data.Add throws if the same key is added twice.
    /// </summary>
    public DataTableTextAsyncConfigurationBuilder WithData(string key, string value)
    {
      ((PageDataTableAsyncTextCellItem)this._item).Data.Add(key, value);
      return this;
    }
  }

  public class DataTableSpaceUsagesAsyncConfigurationBuilder : DataTableTooltipConfigurationBulder
  {
    /// <summary>
    /// Like the tags builder, this offers tooltip, CSS class and data entries, but no image
    /// options.
    /// </summary>
    public DataTableSpaceUsagesAsyncConfigurationBuilder(PageDataTableAsyncSpaceUsagesCellItem item) : base(item) { }

    /// <summary>
    /// Data.Add throws on a duplicate key.
    /// </summary>
    public DataTableSpaceUsagesAsyncConfigurationBuilder WithData(string key, string value)
    {
      ((PageDataTableAsyncSpaceUsagesCellItem)this._item).Data.Add(key, value);
      return this;
    }
  }

  public class DataTableTagsAsyncConfigurationBuilder : DataTableTooltipConfigurationBulder
  {
    public DataTableTagsAsyncConfigurationBuilder(PageDataTableAsyncTagsCellItem item) : base(item) { }

    /// <summary>
    /// Data.Add throws on a duplicate key.
    /// </summary>
    public DataTableTagsAsyncConfigurationBuilder WithData(string key, string value)
    {
      ((PageDataTableAsyncTagsCellItem)this._item).Data.Add(key, value);
      return this;
    }
  }
}
