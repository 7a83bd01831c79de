/*
 * Describes one user-editable floating-point calculation property: its display name, stored
 * property key, allowed range, default and units. initialize builds a label, a text box wired to a
 * FloatRangeValidator and an optional units label in one row of a panel, seeding the text from
 * CalcProps. persistValues writes the box's text back through setPropValue. initialize must run
 * first, because the text box and validator are created there.
 */
using System;
using System.Windows.Forms;
using drarono.gui;

/// <summary> Help class that describes a Calculation instance of User properties.
/// 
/// </summary>
namespace drarono.data
{
    public class FloatPropertyDesc : PropertyDesc
    {
        internal System.String displayName;
        internal System.String propName;
        internal int maxPropLength = 5;
        internal System.String units = null;
        internal System.String unitsPropName = null;
        /// <summary>
        /// The constructor sets both range bounds to the full float range, so a bound left unset
        /// imposes no limit.
        /// </summary>
        internal System.Single minValue;
        internal System.Single maxValue;
        internal System.Single defaultValue;
        internal System.String unitsPropDefault = null;

        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox textField;
        private System.Windows.Forms.Label unitsLabel;

        /// <summary>
        /// Created anew by each initialize call and bound to the text box's focus and key events.
        /// </summary>
        public FloatRangeValidator validator;

        public System.Windows.Forms.Panel panel;

        public virtual System.String DisplayName
        {
            get
            {
                return displayName;
            }

            set
            {
                displayName = value;
            }

        }

        public virtual System.String PropName
        {
            get
            {
                return propName;
            }

            set
            {
                propName = value;
            }

        }

        /// <summary>
        /// Read on each access, so it reflects what CalcProps currently holds for PropName rather
        /// than anything cached here.
        /// </summary>
        public virtual System.Single PropValue
        {
            get
            {
                return data.CalcProps.getFloatProperty(PropName, DefaultValue);
            }

        }

        public virtual int MaxLength
        {
            get
            {
                return maxPropLength;
            }

            set
            {
                maxPropLength = value;
            }

        }

        public virtual System.String Units
        {
            get
            {
                return units;
            }

            set
            {
                units = value;
            }

        }

        public virtual System.String UnitsPropName
        {
            get
            {
                return unitsPropName;
            }

            set
            {
                unitsPropName = value;
            }

        }

        public virtual System.Single MaxValue
        {
            get
            {
                return maxValue;
            }

            set
            {
                maxValue = value;
            }

        }

        public virtual System.Single MinValue
        {
            get
            {
                return minValue;
            }

            set
            {
                minValue = value;
            }

        }

        public virtual System.Single DefaultValue
        {
            get
            {
                return defaultValue;
            }

            set
            {
                defaultValue = value;
            }

        }

        public virtual System.String UnitsPropDefault
        {
            get
            {
                return unitsPropDefault;
            }

            set
            {
                unitsPropDefault = value;
            }

        }

        public FloatPropertyDesc( System.String _displayName, System.String _propName ):base()
        {
            minValue = Single.MinValue;
            maxValue = Single.MaxValue;
            // The default is Single.MaxValue unless set. initialize clamps whatever PropValue
            // yields into MinValue..MaxValue.
            defaultValue = Single.MaxValue;
            DisplayName = _displayName;
            PropName = _propName;
        }



        /// <summary>
        /// Lays out row y at top 5 + 30*y and resizes the panel to 30*(y+1) high and 245 wide. With
        /// y = 1 the row sits at 35 and the panel is 60 high.
        /// </summary>
        public virtual void initialize( System.Windows.Forms.Panel panel, int y )
        {
            panel.Height = 30 * (y + 1);
            panel.Width = 245;
            panel.Left = 0;
            panel.Top = 0;

            nameLabel = new System.Windows.Forms.Label();
            nameLabel.Text = DisplayName;
            panel.Controls.Add( nameLabel );
            nameLabel.Top = panel.Top + 5 + 30 * y;
            nameLabel.Left = panel.Left + 5;
            nameLabel.Height = 20;
            nameLabel.Width = 120;

            textField = new TextBox();
            // The validator receives the range as it stands at this moment, so later changes to
            // MinValue or MaxValue do not reach it.
            validator = new FloatRangeValidator( textField, MinValue, MaxValue );
            textField.GotFocus += new System.EventHandler(validator.focusGained);
            textField.LostFocus += new System.EventHandler(validator.focusLost);
            textField.KeyPress += new System.Windows.Forms.KeyPressEventHandler(validator.actionPerformed);
            float val = PropValue;
            // Clamp before display: with MinValue 0, MaxValue 100 and a stored 150, the box shows
            // 100.
            if ( val < MinValue ) val = MinValue;
            if ( val > MaxValue ) val = MaxValue;
            textField.Text = val.ToString();
            panel.Controls.Add( textField );
            textField.Top = panel.Top + 5 + 30 * y;
            textField.Left = panel.Left + 125;
            textField.Width = 50;
            textField.Height = 20;

            System.String uVal = null;
            // Fixed Units take precedence. UnitsPropName is consulted only when Units is null, and
            // the label is omitted if neither yields text. The label starts at x 175, right after
            // the 50-wide text box at 125.
            if ( Units != null ) uVal = Units;
            if ( uVal == null && UnitsPropName != null ) uVal = data.CalcProps.getProperty( UnitsPropName, UnitsPropDefault );
            if ( uVal != null )
            {
                unitsLabel = new System.Windows.Forms.Label();
                unitsLabel.Text = uVal;
                panel.Controls.Add( unitsLabel );
                unitsLabel.Width = 70;
                unitsLabel.Height = 20;
                unitsLabel.Left = panel.Left + 175;
                unitsLabel.Top = panel.Top + 5 + 30 * y;
            }
        }



        public void setPropValue( System.String value, bool retainLocally )
        {
            data.CalcProps.SetProperty( PropName, value, retainLocally );
        }



        public void persistValues( bool retainLocally )
        {
            // Passes the raw box text, so whatever the text box holds at this point is what gets
            // stored.
            setPropValue( textField.Text, retainLocally );
        }



    } // class
} // namespace
