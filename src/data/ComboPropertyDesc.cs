/*
 * Describes one user-editable calculation property shown as a drop-down list. Options and defaults
 * are set first. initialize then builds a name label, a combo box and an optional units label in
 * one 30-pixel row of the given panel. persistValues writes the chosen item back to CalcProps.
 * initialize must run before persistValues, because the combo box only exists after that call.
 */
using System;
using System.Collections;
using System.Windows.Forms;

/// <summary> Help class that describes a Calculation instance of User properties.
/// 
/// </summary>
namespace drarono.data
{
	public class ComboPropertyDesc : PropertyDesc
	{
		private System.String displayName;
		private System.String propName;
		private System.String units = null;
		private System.String unitsPropName = null;
		private System.String defaultSelectValue = null;
		private System.String unitsPropDefault = null;

		private ComboBox combobox;
		private Label unitsLabel;
		private Label nameLabel;


		
		
		/// <summary>
		/// Choice strings in the order they were added. initialize copies them into the combo box,
		/// so options added after that call do not appear.
		/// </summary>
		private ArrayList options = new ArrayList();
		
		
    public System.Windows.Forms.Panel panel;
		
		public ComboPropertyDesc(System.String _displayName, System.String _propName)
        {
			setDisplayName(_displayName);
			setPropName(_propName);
		}
		
		
		
		public System.String getDisplayName()
		{
			return displayName;
		}
		
		
		
        public System.String getPropName()
		{
			return propName;
		}
		
		
		
		public System.String getUnits()
		{
			return units;
		}
		
		
		
		public System.String getUnitsPropName()
		{
			return unitsPropName;
		}
		
		
		
		public void setDisplayName(System.String str)
		{
			displayName = str;
		}
		
		
		
		public void  setPropName(System.String str)
		{
			propName = str;
		}
		
		
		
		public void  setUnits(System.String str)
		{
			units = str;
		}
		
		
		
		public void setUnitsPropName(System.String _unitsPropName)
		{
			unitsPropName = _unitsPropName;
		}
		
		
		
		public System.String getDefaultSelectValue()
		{
			return defaultSelectValue;
		}
		
		
		
		public void  setDefaultSelectValue(System.String str)
		{
			defaultSelectValue = str;
		}
		
		
		
		public System.String getUnitsPropDefault()
		{
			return unitsPropDefault;
		}
		
		
		
		public void  setUnitsPropDefault(System.String str)
		{
			unitsPropDefault = str;
		}
		
		
		
		public void  addOption(System.String value)
		{
			options.Add(value);
		}
		
		
		
		/// <summary>
		/// Row y is placed at top 5 + 30*y and the panel height is set to 30*(y+1). For y = 2 the
		/// row sits at 65 and the panel is 90 high. The label spans x 5 to 125, the combo box 125
		/// to 205, and the units label starts at 205.
		/// </summary>
		public void  initialize(System.Windows.Forms.Panel panel, int y)
		{
			panel.Height = 30 * (y + 1);
			panel.Width = 245;
			panel.Left = 0;
			panel.Top = 0;


			nameLabel = new System.Windows.Forms.Label();
			nameLabel.Text = getDisplayName();
			panel.Controls.Add(nameLabel);
			nameLabel.Top = panel.Top + 5 + 30 * y;
			nameLabel.Left = panel.Left + 5;
			nameLabel.Height = 20;
			nameLabel.Width = 120;

			combobox = new System.Windows.Forms.ComboBox();
			for ( int i = 0; i < options.Count; i++ ) combobox.Items.Add( options[i].ToString() );

			System.String val = data.CalcProps.getProperty( getPropName(), getDefaultSelectValue() );

			panel.Controls.Add(combobox);
			combobox.Top = panel.Top + 5 + 30 * y;
			combobox.Left = panel.Left + 125;
			combobox.Width = 80;
			combobox.Height = 20;

			// Selection is attempted only when a value came back, so a null leaves the new combo
			// box with no selected item.
			if ( val != null ) combobox.SelectedItem = val;

			System.String uVal = null;
			// Fixed units take precedence. The units property is looked up only when no fixed
			// units are set, and no units label is created if both give null.
			if ( getUnits() != null ) uVal = getUnits();
			if ( uVal == null && getUnitsPropName() != null ) uVal = data.CalcProps.getProperty( getUnitsPropName(), getUnitsPropDefault() );
			if ( uVal != null )
			{
				unitsLabel = new System.Windows.Forms.Label();
				unitsLabel.Text = uVal;
				panel.Controls.Add( unitsLabel );
				unitsLabel.Width = 50;
				unitsLabel.Height = 20;
				unitsLabel.Left = panel.Left + 205;
				unitsLabel.Top = panel.Top + 5 + 30 * y;
			}

		} // initialize
		
		
		
		public void  persistValues(bool RetainLocally)
		{
			// With nothing selected, the stored property is left unchanged.
			if ( combobox.SelectedItem != null ) data.CalcProps.SetProperty( getPropName(), combobox.SelectedItem.ToString(), RetainLocally );
		}
	} // class
} // namespace
