/*
 * Form for the TPS adjustment and idle-switch options, built in InitializeComponent and driven
 * from outside through paired set and get methods. The offset and scale boxes are wrapped by
 * integer range validators that hook their focus and key events, and the numeric getters and
 * setters go through those validators. OK and Cancel clicks are passed to every delegate
 * registered with Attachok or Attachcancel, in the order they were added. stateChanged enables
 * dependent controls only while their parent checkbox is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;

using drarono.data;
using drarono.ecucomm;
using drarono.gui;

namespace drarono
{
/// <summary>
/// Displays and allows changing tps settings.
/// </summary>
public class TPS : Form
{
	private System.Windows.Forms.Button ok;
    private System.Windows.Forms.CheckBox adjTPSCB;
    private System.Windows.Forms.CheckBox enableIdleCB;
    private System.Windows.Forms.CheckBox movingIdleCB;
    private System.Windows.Forms.CheckBox fakeIdleCB;
    private System.Windows.Forms.TextBox tpsScaleText;
    private System.Windows.Forms.TextBox tpsOffsetText;
	private System.Windows.Forms.Button Cancel;
	private System.Collections.ArrayList subsok;
    private System.Collections.ArrayList subscancel;
  
    private TextFieldValidator offsetValidator;
    private TextFieldValidator scaleValidator;
private System.Windows.Forms.Label tpsOffLabel;

private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.Label tpsScaleLabel;



    /// <summary>
    /// InitializeComponent must run first: the validators and event hooks use text boxes it
    /// creates, and show() calls stateChanged, which reads the checkboxes.
    /// </summary>
    public TPS()
    {
      InitializeComponent();	    
	    subsok = new System.Collections.ArrayList();
	    subscancel = new System.Collections.ArrayList();
	    
	    // Offset accepts -128 to 127 and scale 0 to 200.
	    offsetValidator = new IntRangeValidator(tpsOffsetText, -128, 127);
        scaleValidator = new IntRangeValidator(tpsScaleText, 0 , 200);
	    
	    tpsScaleText.GotFocus += new System.EventHandler(scaleValidator.focusGained);
		tpsScaleText.LostFocus += new System.EventHandler(scaleValidator.focusLost);
		tpsScaleText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(scaleValidator.actionPerformed);
		
	    tpsOffsetText.GotFocus += new System.EventHandler(offsetValidator.focusGained);
		tpsOffsetText.LostFocus += new System.EventHandler(offsetValidator.focusLost);
		tpsOffsetText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(offsetValidator.actionPerformed);
		
	    show();
    }
    
    //shows this dialog
    //ok and cancel disabled, dialog blocked
    public void show()
    {
      this.Visible = true;
      this.Enabled = false;
      // The boxes start unchecked, so this call leaves the offset, scale, moving and simulate
      // controls disabled until values are set.
      stateChanged(null, null);
      this.Text = "Connecting .....";
      // Update paints the form at once instead of waiting for the message loop.
      this.Update();
    }

    public void Attachok(gotokbtn sub)
	{
		subsok.Add(sub);
	}

	public void Attachcancel(gotcancel sub)
	{
		subscancel.Add(sub);
	}

	public void Remok(gotokbtn sub)
	{
		subsok.Remove(sub);
	}

	public void Remcancel(gotcancel sub)
	{
		subscancel.Remove(sub);
	}

	public void Notifyok()
	{
      // A delegate attached twice is called twice; Remok removes only one copy.
      foreach( gotokbtn sub in subsok )  sub();
	}
	private void  okBtn_Click(System.Object sender, System.EventArgs e)
	{
		Notifyok();
	}

	private void  cancelBtn_Click(System.Object sender, System.EventArgs e)
	{
		Notifycancel();
	}

	public void Notifycancel()
	{
      foreach( gotcancel sub in subscancel )  sub();	  
	}
    
    /// <summary>
    /// For example, with Adjust TPS unchecked and Enable Idle Sw checked, both offset and scale
    /// controls are disabled while Disable moving and Simulate Isw are enabled.
    /// </summary>
    public void stateChanged(Object sender,EventArgs e) 
    {
      bool en = adjTPSCB.Checked;
      tpsOffLabel.Enabled = en;
      tpsOffsetText.Enabled = en;
      tpsScaleLabel.Enabled = en;
      tpsScaleText.Enabled = en;
      
      en = enableIdleCB.Checked;
      movingIdleCB.Enabled = en;
      fakeIdleCB.Enabled = en;
    }
    
    public void setAdjustTPS(bool value)
	{
		adjTPSCB.Checked = value;
		// CheckStateChanged fires only when the value changes, so the direct call keeps the
		// dependent controls in step even when value equals the current state.
		stateChanged(null, null);
	}

	public void setTPSOffset(int value)
	{
		offsetValidator.ValueInt = value;
	}
	
	public void setTPSScale(int value)
	{
		scaleValidator.ValueInt = value;
	}
  
	/// <summary>
	/// Inverted: true leaves Enable Idle Sw unchecked, which also disables the two idle options
	/// below it.
	/// </summary>
	public void setDisableIdle(bool value)
	{
		enableIdleCB.Checked = !value;
		stateChanged(null, null);
	}
	
	public void setMovingIdle(bool value)
	{
		movingIdleCB.Checked = value;
	}
  
    public void setFakeIdle(bool value)
    {
       fakeIdleCB.Checked = value;
    }		  
  
	public bool getAdjustTPS()
	{
		return adjTPSCB.Checked;
	}
  
	public int getTPSOffset()
	{
		return offsetValidator.ValueInt;
	}
	
	public int getTPSScale()
	{
		return scaleValidator.ValueInt;
	}
	
	public bool getDisableIdle()
	{
		return !enableIdleCB.Checked;
	}
	
	public bool getMovingIdle()
	{
		return movingIdleCB.Checked;
	}
	
	public bool getFakeIdle()
	{
		return fakeIdleCB.Checked;
	}  

	/// <summary>
	/// Only forwards to the base Form; no extra resources are released here.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		base.Dispose( disposing );
	}

	private void InitializeComponent()
	{
        this.adjTPSCB = new System.Windows.Forms.CheckBox();
        this.tpsOffLabel = new System.Windows.Forms.Label();
        this.enableIdleCB = new System.Windows.Forms.CheckBox();
        this.movingIdleCB = new System.Windows.Forms.CheckBox();
        this.fakeIdleCB = new System.Windows.Forms.CheckBox();
        this.tpsScaleLabel = new System.Windows.Forms.Label();
        this.tpsScaleText = new System.Windows.Forms.TextBox();
        this.tpsOffsetText = new System.Windows.Forms.TextBox();
        this.ok = new System.Windows.Forms.Button();
        this.Cancel = new System.Windows.Forms.Button();
        this.mainMenu1 = new System.Windows.Forms.MainMenu();

        // 
        // adjTPSCB

        this.adjTPSCB.Location = new System.Drawing.Point(8, 40);
        this.adjTPSCB.Text = "Adjust TPS";
        this.adjTPSCB.CheckStateChanged += new EventHandler(stateChanged);
        // 
        // tpsOffLabel
        // 
        this.tpsOffLabel.Location = new System.Drawing.Point(16, 80);
        this.tpsOffLabel.Size = new System.Drawing.Size(80, 20);
        this.tpsOffLabel.Text = "Tps offset";
        // 
        // enableIdleCB
        // 
        this.enableIdleCB.Location = new System.Drawing.Point(120, 40);
        this.enableIdleCB.Size = new System.Drawing.Size(104, 20);
        this.enableIdleCB.Text = "Enable Idle Sw";
        this.enableIdleCB.CheckStateChanged += new EventHandler(stateChanged);
        // 
        // movingIdleCB
        // 
        this.movingIdleCB.Location = new System.Drawing.Point(120, 80);
        this.movingIdleCB.Size = new System.Drawing.Size(104, 20);
        this.movingIdleCB.Text = "Disable moving";
        // 
        // fakeIdleCB
        // 
        this.fakeIdleCB.Location = new System.Drawing.Point(120, 120);
        this.fakeIdleCB.Size = new System.Drawing.Size(104, 20);
        this.fakeIdleCB.Text = "Simulate Isw";
        // 
        // tpsScaleLabel
        // 
        this.tpsScaleLabel.Location = new System.Drawing.Point(8, 136);
        this.tpsScaleLabel.Size = new System.Drawing.Size(80, 20);
        this.tpsScaleLabel.Text = "Tps scale";
        // 
        // tpsScaleText
        // 
        this.tpsScaleText.Location = new System.Drawing.Point(8, 160);
        this.tpsScaleText.Text = "";
        // 
        // tpsOffsetText
        // 
        this.tpsOffsetText.Location = new System.Drawing.Point(8, 104);
        this.tpsOffsetText.Text = "";
        // 
        // ok
        // 
        this.ok.Location = new System.Drawing.Point(16, 224);
        this.ok.Size = new System.Drawing.Size(72, 24);
        this.ok.Text = "OK";
        this.ok.Click += new System.EventHandler(this.okBtn_Click);
        // 
        // Cancel

        this.Cancel.Location = new System.Drawing.Point(120, 224);
        this.Cancel.Size = new System.Drawing.Size(72, 24);
        this.Cancel.Text = "Cancel";
        this.Cancel.Click += new System.EventHandler(this.cancelBtn_Click);
        //
        // TPS

        this.BackColor = System.Drawing.Color.Silver;

        this.ClientSize = new System.Drawing.Size(240, 293);
        this.ControlBox = false;
        this.Controls.Add(this.Cancel);
        this.Controls.Add(this.ok);
        this.Controls.Add(this.tpsOffsetText);
        this.Controls.Add(this.tpsScaleText);
        this.Controls.Add(this.tpsScaleLabel);
        this.Controls.Add(this.fakeIdleCB);
        this.Controls.Add(this.movingIdleCB);
        this.Controls.Add(this.enableIdleCB);
        this.Controls.Add(this.tpsOffLabel);
        this.Controls.Add(this.adjTPSCB);

        this.Menu = mainMenu1;
        this.Text = "TPS";
	}
}
}
