/*
 * Provides a themable context menu. CustomColorTable holds overridable menu colors,
 * MenuItemRenderer paints with that table and recolors selected item text, and ThemedContextMenu
 * owns one table, exposes each color as a property and loads the colors from a theme. Each table
 * color starts as the inherited ProfessionalColorTable value and changes only through its Set or
 * Reset method. LoadTheme reads one setting per color below a given path and resets any setting
 * that is missing, so each load replaces the previous theme rather than merging with it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;

internal class CustomColorTable : ProfessionalColorTable
{
    /// <summary>
    /// Each field backs one overridden color and is written only by its Set and Reset methods.
    /// </summary>
    private Color m_MenuBorderColor = Color.Empty;          // border of context menu strip
    private Color m_MenuItemSelectedColor = Color.Empty;
    private Color m_MenuItemBorderColor = Color.Empty;
    private Color m_SeparatorLightColor = Color.Empty;
    private Color m_SeparatorDarkColor = Color.Empty;

    private Color m_CheckBackgroundColor = Color.Empty;
    private Color m_CheckSelectedBackgroundColor = Color.Empty;
    private Color m_CheckPressedBackgroundColor = Color.Empty;

    private Color m_ButtonSelectedBorderColor = Color.Empty;

    public CustomColorTable()
    {
		// Without this call, every overridden color would read as Color.Empty until it was set.
		ResetAllColors();			
    }        

    /// <summary>
    /// The three image margin gradient colors always return Color.Empty and have no setter, so a
    /// theme cannot change them.
    /// </summary>
    public override Color ImageMarginGradientBegin
    {
        get
        {
            return Color.Empty;
        }
    }

    public override Color ImageMarginGradientMiddle
    {
        get
        {
            return Color.Empty;
        }
    }

    public override Color ImageMarginGradientEnd
    {
        get
        {
            return Color.Empty;
        }
    }		

    public override Color MenuBorder
    {
        get
        {
            return m_MenuBorderColor;
        }
    }

    internal void SetMenuBorder(Color c)
    {
        m_MenuBorderColor = c;
    }

    /// <summary>
    /// Each Reset method reads the base class property, so it restores the ProfessionalColorTable
    /// value rather than Color.Empty.
    /// </summary>
    internal void ResetMenuBorder()
    {
        m_MenuBorderColor = base.MenuBorder;
    }

    public override Color MenuItemSelected
    {
        get
        {
            return m_MenuItemSelectedColor;
        }
    }

    internal void SetMenuItemSelected(Color c)
    {
        m_MenuItemSelectedColor = c;
    }

    internal void ResetMenuItemSelected()
    {
        m_MenuItemSelectedColor = base.MenuItemSelected;
    }
  
    public override Color MenuItemBorder
    {
        get
        {
            return m_MenuItemBorderColor;
        }
    }

    internal void SetMenuItemBorder(Color c)
    {
        m_MenuItemBorderColor = c;
    }

    internal void ResetMenuItemBorder()
    {
        m_MenuItemBorderColor = base.MenuItemBorder;
    }
  
    public override Color SeparatorLight
    {
        get
        {
            return m_SeparatorLightColor;
        }
    }

    internal void SetSeparatorLight(Color c)
    {
        m_SeparatorLightColor = c;
    }

    internal void ResetSeparatorLight()
    {
        m_SeparatorLightColor = base.SeparatorLight;
    }
 
    public override Color SeparatorDark
    {
        get
        {
            return m_SeparatorDarkColor;
        }
    }

    internal void SetSeparatorDark(Color c)
    {
        m_SeparatorDarkColor = c;
    }

    internal void ResetSeparatorDark()
    {
        m_SeparatorDarkColor = base.SeparatorDark;
    }
 
    public override Color CheckBackground
    {
        get
        {
            return m_CheckBackgroundColor;
        }
    }

    internal void SetCheckBackground(Color c)
    {
        m_CheckBackgroundColor = c;
    }

    internal void ResetCheckBackground()
    {
        m_CheckBackgroundColor = base.CheckBackground;
    }

    public override Color ButtonSelectedBorder
    {
        get
        {
            return m_ButtonSelectedBorderColor;
        }
    }

    internal void SetButtonSelectedBorder(Color c)
    {
        m_ButtonSelectedBorderColor = c;
    }

    internal void ResetButtonSelectedBorder()
    {
        m_ButtonSelectedBorderColor = base.ButtonSelectedBorder;
    }
 
    public override Color CheckSelectedBackground
    {
        get
        {
            return m_CheckSelectedBackgroundColor;
        }
    }

    internal void SetCheckSelectedBackground(Color c)
    {
        m_CheckSelectedBackgroundColor = c;
    }

    internal void ResetCheckSelectedBackground()
    {
        m_CheckSelectedBackgroundColor = base.CheckSelectedBackground;
    }
  
    public override Color CheckPressedBackground
    {
        get
        {
            return m_CheckPressedBackgroundColor;
        }
    }

    internal void SetCheckPressedBackground(Color c)
    {
        m_CheckPressedBackgroundColor = c;
    }

    internal void ResetCheckPressedBackground()
    {
        m_CheckPressedBackgroundColor = base.CheckPressedBackground;
    }
  
    /// <summary>
    /// Restores all nine stored colors. The image margin colors need no reset because they are
    /// fixed.
    /// </summary>
    internal void ResetAllColors()
    {
        this.ResetMenuBorder();
        this.ResetMenuItemSelected();
        this.ResetMenuItemBorder();
        this.ResetSeparatorLight();
        this.ResetSeparatorDark();

        this.ResetCheckBackground();
        this.ResetCheckSelectedBackground();
        this.ResetCheckPressedBackground();

        this.ResetButtonSelectedBorder();
    }
}

internal class MenuItemRenderer : ToolStripProfessionalRenderer
{
    /// <summary>
    /// The renderer reads this menu's SelectedForeColor at each text paint, so later changes take
    /// effect without creating a new renderer.
    /// </summary>
    private ThemedContextMenu m_OwnerExtMenu;

    internal MenuItemRenderer(ThemedContextMenu owner, CustomColorTable colorTable) :
	    base(colorTable)
    {
        m_OwnerExtMenu = owner;
    }

	protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
	{
		// Only selected items are recolored; other items keep the text color already in the event
		// args. The color must be set before the base call, because the base call draws the text
		// with it.
		if (e.Item.Selected)
		{
			e.TextColor = m_OwnerExtMenu.SelectedForeColor;				
		}

		base.OnRenderItemText(e);
	}        
}

internal class ThemedContextMenu : ContextMenuStrip
{
    #region fields 

    /// <summary>
    /// This color is not part of the color table; MenuItemRenderer reads it directly when it paints
    /// selected text.
    /// </summary>
    Color m_SelectedForeColor;
    /// <summary>
    /// Created with the menu and shared with its renderer, so a color set here changes what the
    /// renderer paints.
    /// </summary>
    CustomColorTable m_ctable = new CustomColorTable();        

    #endregion
    internal ThemedContextMenu() : base()
    {
        this.Renderer = new MenuItemRenderer(this, m_ctable);
        // Sets every color, the font and the selected text color to their defaults before any
        // theme is loaded.
        this.ResetColors();      
    }

    #region context menu item customization

    /// <summary>
    /// Each color property reads from the shared table and writes through the table's Set method.
    /// The matching private Reset method restores the inherited default.
    /// </summary>
    internal Color MenuBorderColor
    {
        get
        {
            return m_ctable.MenuBorder;
        }
        set
        {
            m_ctable.SetMenuBorder(value);
        }
    }

    private void ResetMenuBorderColor()
    {
        m_ctable.ResetMenuBorder();
    }

    internal Color MenuItemSelectedColor
    {
        get
        {
            return m_ctable.MenuItemSelected;
        }
        set
        {
            m_ctable.SetMenuItemSelected(value);
        }
    }

    private void ResetMenuItemSelectedColor()
    {
        m_ctable.ResetMenuItemSelected();
    }

    internal Color SelectedForeColor
    {
        get
        {
            return m_SelectedForeColor;
        }
        set
        {
            m_SelectedForeColor = value;
        }
    }

    private void ResetSelectedForeColor()
    {
        // Copies the fore color at the moment of the call, and a later ForeColor change does not
        // carry over. For example, if ForeColor is black, SelectedForeColor becomes black and
        // stays black after ForeColor later turns gray.
        SelectedForeColor = ForeColor;
    }
   
    internal Color MenuItemBorderColor
    {
        get
        {
            return m_ctable.MenuItemBorder;
        }
        set
        {
            m_ctable.SetMenuItemBorder(value);
        }
    }

    private void ResetMenuItemBorderColor()
    {
        m_ctable.ResetMenuItemBorder();
    }
    
    internal Color SeparatorLightColor
    {
        get
        {
            return m_ctable.SeparatorLight;
        }
        set
        {
            m_ctable.SetSeparatorLight(value);
        }
    }

    private void ResetSeparatorLightColor()
    {
        m_ctable.ResetSeparatorLight();
    }
   
    internal Color SeparatorDarkColor
    {
        get
        {
            return m_ctable.SeparatorDark;
        }
        set
        {
            m_ctable.SetSeparatorDark(value);
        }
    }

    private void ResetSeparatorDarkColor()
    {
        m_ctable.ResetSeparatorDark();
    }
   
    internal Color CheckBackgroundColor
    {
        get
        {
            return m_ctable.CheckBackground;
        }
        set
        {
            m_ctable.SetCheckBackground(value);
        }
    }

    private void ResetCheckBackgroundColor()
    {
        m_ctable.ResetCheckBackground();
    }

    internal Color ButtonSelectedBorderColor
    {
        get
        {
            return m_ctable.ButtonSelectedBorder;
        }
        set
        {
            m_ctable.SetButtonSelectedBorder(value);
        }
    }

    private void ResetButtonSelectedBorderColor()
    {
        m_ctable.ResetButtonSelectedBorder();
    }
   
    internal Color CheckSelectedBackgroundColor
    {
        get
        {
            return m_ctable.CheckSelectedBackground;
        }
        set
        {
            m_ctable.SetCheckSelectedBackground(value);
        }
    }

    private void ResetCheckSelectedBackgroundColor()
    {
        m_ctable.ResetCheckSelectedBackground();
    }
   
    internal Color CheckPressedBackgroundColor
    {
        get
        {
            return m_ctable.CheckPressedBackground;
        }
        set
        {
            m_ctable.SetCheckPressedBackground(value);
        }
    }

    private void ResetCheckPressedBackgroundColor()
    {
        m_ctable.ResetCheckPressedBackground();
    }
   
    internal void ResetColors()
    {
        if (m_ctable != null)
        {
            m_ctable.ResetAllColors();
        }

        this.ResetBackColor(); 
        this.ResetForeColor();
        this.ResetFont();

        // Runs after ResetForeColor, so the selected text color copies the restored ControlText
        // default rather than a previous themed fore color.
        this.ResetSelectedForeColor();
    }
    #endregion
    /// <summary>
    /// These overrides define the defaults that ResetColors and LoadTheme fall back to: a Window
    /// background, ControlText for text and the control's default font.
    /// </summary>
    public override void ResetBackColor()
    {
        base.BackColor = SystemColors.Window;
    }

    public override void ResetForeColor()
    {
        base.ForeColor = SystemColors.ControlText;
    }

    public override void ResetFont()
    {
        this.Font = DefaultFont;
    }

    /// <summary>
    /// Each setting is looked up as xpath plus a backslash-separated key. For example, xpath "Menu"
    /// gives "Menu\BackColor" and "Menu\MenuItem\CheckBox\BorderColor". Each value found is
    /// applied, and each missing one resets just that color, so a theme with only a BackColor
    /// leaves every other color at its default.
    /// </summary>
    internal void LoadTheme(object xmlObject, string xpath)
    {
        var node = new ThemeReader(xmlObject);
        if (node == null)
        {
            ResetColors();
            return;
        }

        // *** menu ***

        string p = xpath + "\\BackColor";
        // BackColor and ForeColor are the control's own properties, not table entries, so
        // resetting them uses the overrides above.
        if (node.HasValue(p))
        {
            this.BackColor = node.GetColor(p);
        }
        else
        {
            this.ResetBackColor();
        }

        p = xpath + "\\ForeColor";
        if (node.HasValue(p))
        {
            this.ForeColor = node.GetColor(p);
        }
        else
        {
            this.ResetForeColor();
        }

        p = xpath + "\\BorderColor";
        if (node.HasValue(p))
        {
            // The theme's BorderColor key sets the table's MenuBorder, not any item border.
            this.MenuBorderColor = node.GetColor(p);
        }
        else
        {
            this.ResetMenuBorderColor();
        }

        p = xpath + "\\Font";            
        if (node.HasValue(p))
        {
            this.Font = node.GetFont(p);
        }
        else
        {
            this.ResetFont();
        }

         //*** menu item ***

        p = xpath + "\\MenuItem\\SelectedBackColor";
        if (node.HasValue(p))
        {
            this.MenuItemSelectedColor = node.GetColor(p);
        }
        else
        {
            this.ResetMenuItemSelectedColor();
        }

        p = xpath + "\\MenuItem\\SelectedForeColor";
        if (node.HasValue(p))
        {
            this.SelectedForeColor = node.GetColor(p);
        }
        else
        {
            // Falls back to the ForeColor applied above, which is why that setting is read first.
            // For example, a theme with ForeColor navy and no selected fore color paints selected
            // text navy.
            this.ResetSelectedForeColor();
        }

        p = xpath + "\\MenuItem\\SelectedBorderColor";
        if (node.HasValue(p))
        {
            // SelectedBorderColor sets the table's MenuItemBorder.
            this.MenuItemBorderColor = node.GetColor(p);
        }
        else
        {
            this.ResetMenuItemBorderColor();
        }

        p = xpath + "\\MenuItem\\CheckBox\\BackColor";
        if (node.HasValue(p))
        {
            this.CheckBackgroundColor = node.GetColor(p);
        }
        else
        {
            this.ResetCheckBackgroundColor();
        }

        p = xpath + "\\MenuItem\\CheckBox\\BorderColor";
        if (node.HasValue(p))
        {
            // The check box border setting sets the table's ButtonSelectedBorder color.
            this.ButtonSelectedBorderColor = node.GetColor(p);
        }
        else
        {
            this.ResetButtonSelectedBorderColor();
        }

        p = xpath + "\\MenuItem\\CheckBox\\SelectedBackColor";
        if (node.HasValue(p))
        {
            // The selected and pressed check box settings set the check background used while the
            // item is selected or pressed.
            this.CheckSelectedBackgroundColor = node.GetColor(p);
        }
        else
        {
            this.ResetCheckSelectedBackgroundColor();
        }

        p = xpath + "\\MenuItem\\CheckBox\\PressedBackColor";
        if (node.HasValue(p))
        {
            this.CheckPressedBackgroundColor = node.GetColor(p);
        }
        else
        {
            this.ResetCheckPressedBackgroundColor();
        }

        // *** separator ***

        p = xpath + "\\Separator\\LightColor";
        if (node.HasValue(p))
        {
            // The separator settings set the table's SeparatorLight and SeparatorDark colors.
            this.SeparatorLightColor = node.GetColor(p);
        }
        else
        {
            this.ResetSeparatorLightColor();
        }

        p = xpath + "\\Separator\\DarkColor";
        if (node.HasValue(p))
        {
            this.SeparatorDarkColor = node.GetColor(p);                
        }
        else
        {
            this.ResetSeparatorDarkColor();
        }
    }       
}
