namespace EffectEditorPlugin
{
    partial class EffectEditPanel
    {
        /// <summary>
        /// Creates and lays out the panel's controls: preview (top left) over the timeline (bottom
        /// left), and the property grid with the cell image (right). The fields are declared in the
        /// "Controls" region of EffectEditPanel.cs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new Yukar.Tool.Controls.SplitContainer();
            this.splitContainer3 = new Yukar.Tool.Controls.SplitContainer();
            this.effectPreviewControl = new Yukar.Tool.Controls.EffectPreviewControl();
            this.dataGridView_timeline = new Yukar.Tool.Controls.PropertyGridPanel();
            this.contextMenuStrip_dataGrid = new SBControl.SBContextMenuStrip(this.components);
            this.ToolStripMenuItem_cut = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_copy = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_paste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_cutFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_copyFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_pasteFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_pasteInsertFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_insertFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_deleteFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_cutLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_copyLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_pasteLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_pasteInsertLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_insertLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_insertMaskLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_deleteLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_upLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_downLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.captionBar_title = new SBControl.SBCaptionBar();
            this.captionBar_timeline = new SBControl.SBCaptionBar();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.sbToolStripButton_addFrame = new SBControl.SBToolStripButton();
            this.sbToolStripButton_addLayer = new SBControl.SBToolStripButton();
            this.sbToolStripButton_addMask = new SBControl.SBToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.sbToolStripButton_copy = new SBControl.SBToolStripButton();
            this.sbToolStripButton_paste = new SBControl.SBToolStripButton();
            this.sbToolStripButton_delete = new SBControl.SBToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.sbToolStripButton_play = new SBControl.SBToolStripButton();
            this.sbToolStripButton_stop = new SBControl.SBToolStripButton();
            this.sbToolStripButton_loop = new SBControl.SBToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel_playTime = new SBControl.SBToolStripLabel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.sbToolStripButton_scale = new SBControl.SBToolStripButton();
            this.toolStripNumericUpDown_Scale = new Yukar.Tool.Controls.ToolStripNumericUpDown();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.sbToolStripButton_screenMarker = new SBControl.SBToolStripButton();
            this.sbToolStripButton_layerMarker = new SBControl.SBToolStripButton();
            this.sbToolStripButton_target = new SBControl.SBToolStripButton();
            this.toolStripButton_targetImage = new SBControl.SBToolStripButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBox_targetPosition = new System.Windows.Forms.ToolStripComboBox();
            this.sbToolStripButton_background = new SBControl.SBToolStripButton();
            this.toolStripButton_backgroundImage = new SBControl.SBToolStripButton();
            this.sbToolStripButton_shift = new SBControl.SBToolStripButton();
            this.captionBar_properties = new SBControl.SBCaptionBar();
            this.splitContainer2 = new Yukar.Tool.Controls.SplitContainer();
            this.dataGridView_Properties = new Yukar.Tool.Controls.PropertyGridPanel();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pictureBox_image = new System.Windows.Forms.PictureBox();
            this.sbTextBox_rename = new SBControl.SBTextBox();
            this.sbTrackBar_playTime = new SBControl.SBTrackBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel_scroll = new System.Windows.Forms.Panel();
            this.sbButton_shiftUp = new SBControl.SBButton();
            this.sbButton_shiftLeft = new SBControl.SBButton();
            this.sbButton_shiftRight = new SBControl.SBButton();
            this.sbButton_shiftDown = new SBControl.SBButton();
            this.sbLabel_shiftUnit = new SBControl.SBLabel();
            this.sbNumericUpDown_unit = new SBControl.SBNumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.contextMenuStrip_dataGrid.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.panel_scroll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_title)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_timeline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_timeline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbTrackBar_playTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_image)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbNumericUpDown_unit)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Controls.Add(this.captionBar_properties);
            this.splitContainer1.Size = new System.Drawing.Size(900, 620);
            this.splitContainer1.SplitterDistance = 630;
            this.splitContainer1.Tag = "EffectEditPanel_Main";
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.panel_scroll);
            this.splitContainer3.Panel1.Controls.Add(this.effectPreviewControl);
            this.splitContainer3.Panel1.Controls.Add(this.toolStrip2);
            this.splitContainer3.Panel1.Controls.Add(this.captionBar_title);
            this.splitContainer3.Panel2.Controls.Add(this.sbTextBox_rename);
            this.splitContainer3.Panel2.Controls.Add(this.sbTrackBar_playTime);
            this.splitContainer3.Panel2.Controls.Add(this.dataGridView_timeline);
            this.splitContainer3.Panel2.Controls.Add(this.toolStrip1);
            this.splitContainer3.Panel2.Controls.Add(this.captionBar_timeline);
            this.splitContainer3.Size = new System.Drawing.Size(630, 620);
            this.splitContainer3.SplitterDistance = 330;
            this.splitContainer3.Tag = "EffectEditPanel_PreviewTimeline";
            // 
            // captionBar_title
            // 
            this.captionBar_title.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.captionBar_title.Dock = System.Windows.Forms.DockStyle.Top;
            this.captionBar_title.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.captionBar_title.Name = "captionBar_title";
            this.captionBar_title.Size = new System.Drawing.Size(630, 24);
            this.captionBar_title.Text = "Animation Preview";
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbToolStripButton_scale,
            this.toolStripNumericUpDown_Scale,
            this.toolStripSeparator5,
            this.sbToolStripButton_screenMarker,
            this.sbToolStripButton_layerMarker,
            this.sbToolStripButton_target,
            this.toolStripButton_targetImage,
            this.toolStripLabel1,
            this.toolStripComboBox_targetPosition,
            this.sbToolStripButton_background,
            this.toolStripButton_backgroundImage,
            this.sbToolStripButton_shift});
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(630, 31);
            // 
            // sbToolStripButton_scale
            // 
            this.sbToolStripButton_scale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_scale.Image = Properties.Resources.btn_scale;
            this.sbToolStripButton_scale.Text = "Zoom (left click: in, right click: out)";
            this.sbToolStripButton_scale.MouseDown += this.sbToolStripButton_scale_MouseDown;
            // 
            // toolStripNumericUpDown_Scale
            // 
            this.toolStripNumericUpDown_Scale.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.toolStripNumericUpDown_Scale.Size = new System.Drawing.Size(60, 28);
            this.toolStripNumericUpDown_Scale.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.toolStripNumericUpDown_Scale.ValueChanged += this.toolStripNumericUpDown_Scale_ValueChanged;
            // 
            // sbToolStripButton_screenMarker
            // 
            this.sbToolStripButton_screenMarker.CheckOnClick = true;
            this.sbToolStripButton_screenMarker.Checked = true;
            this.sbToolStripButton_screenMarker.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sbToolStripButton_screenMarker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_screenMarker.Image = Properties.Resources.btn_guide;
            this.sbToolStripButton_screenMarker.Text = "Screen marker";
            this.sbToolStripButton_screenMarker.Click += this.sbToolStripButton_screenMarker_Click;
            // 
            // sbToolStripButton_layerMarker
            // 
            this.sbToolStripButton_layerMarker.CheckOnClick = true;
            this.sbToolStripButton_layerMarker.Checked = true;
            this.sbToolStripButton_layerMarker.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sbToolStripButton_layerMarker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_layerMarker.Image = Properties.Resources._24_butMarker;
            this.sbToolStripButton_layerMarker.Text = "Layer marker";
            this.sbToolStripButton_layerMarker.Click += this.sbToolStripButton_layerMarker_Click;
            // 
            // sbToolStripButton_target
            // 
            this.sbToolStripButton_target.CheckOnClick = true;
            this.sbToolStripButton_target.Checked = true;
            this.sbToolStripButton_target.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sbToolStripButton_target.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_target.Image = Properties.Resources.btn_target;
            this.sbToolStripButton_target.Text = "Show target";
            this.sbToolStripButton_target.Click += this.sbToolStripButton_target_Click;
            // 
            // toolStripButton_targetImage
            // 
            this.toolStripButton_targetImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_targetImage.Text = "Default target";
            this.toolStripButton_targetImage.ToolTipText = "Target image";
            this.toolStripButton_targetImage.Click += this.toolStripButton_image_Click;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripLabel1.Image = Properties.Resources.OrigPos;
            this.toolStripLabel1.Text = "Target position";
            // 
            // toolStripComboBox_targetPosition
            // 
            this.toolStripComboBox_targetPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_targetPosition.Items.AddRange(new object[] {
            "Center",
            "Foot",
            "Screen",
            "Head"});
            this.toolStripComboBox_targetPosition.Size = new System.Drawing.Size(90, 31);
            this.toolStripComboBox_targetPosition.ToolTipText = "Target position";
            this.toolStripComboBox_targetPosition.SelectedIndexChanged += this.toolStripComboBox_targetPosition_SelectedIndexChanged;
            // 
            // sbToolStripButton_background
            // 
            this.sbToolStripButton_background.CheckOnClick = true;
            this.sbToolStripButton_background.Checked = true;
            this.sbToolStripButton_background.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sbToolStripButton_background.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_background.Image = Properties.Resources._24_image;
            this.sbToolStripButton_background.Text = "Show background";
            this.sbToolStripButton_background.Click += this.sbToolStripButton_background_Click;
            // 
            // toolStripButton_backgroundImage
            // 
            this.toolStripButton_backgroundImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_backgroundImage.Text = "Default background";
            this.toolStripButton_backgroundImage.ToolTipText = "Background image";
            this.toolStripButton_backgroundImage.Click += this.toolStripButton_image_Click;
            // 
            // sbToolStripButton_shift
            // 
            this.sbToolStripButton_shift.CheckOnClick = true;
            this.sbToolStripButton_shift.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_shift.Image = Properties.Resources._24_scroll;
            this.sbToolStripButton_shift.Text = "Shift all positions";
            this.sbToolStripButton_shift.CheckStateChanged += this.sbToolStripButton_shift_CheckStateChanged;
            // 
            // effectPreviewControl
            // 
            this.effectPreviewControl.BackColor = System.Drawing.Color.Black;
            this.effectPreviewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.effectPreviewControl.Name = "effectPreviewControl";
            this.effectPreviewControl.Size = new System.Drawing.Size(630, 275);
            this.effectPreviewControl.Resize += this.effectPreviewControl_Resize;
            // 
            // panel_scroll
            // 
            this.panel_scroll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel_scroll.BackColor = System.Drawing.SystemColors.Control;
            this.panel_scroll.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_scroll.Controls.Add(this.sbNumericUpDown_unit);
            this.panel_scroll.Controls.Add(this.sbLabel_shiftUnit);
            this.panel_scroll.Controls.Add(this.sbButton_shiftDown);
            this.panel_scroll.Controls.Add(this.sbButton_shiftRight);
            this.panel_scroll.Controls.Add(this.sbButton_shiftLeft);
            this.panel_scroll.Controls.Add(this.sbButton_shiftUp);
            this.panel_scroll.Location = new System.Drawing.Point(506, 60);
            this.panel_scroll.Name = "panel_scroll";
            this.panel_scroll.Size = new System.Drawing.Size(118, 124);
            // 
            // sbButton_shiftUp
            // 
            this.sbButton_shiftUp.Image = Properties.Resources._24_arrUp;
            this.sbButton_shiftUp.Location = new System.Drawing.Point(43, 3);
            this.sbButton_shiftUp.Name = "sbButton_shiftUp";
            this.sbButton_shiftUp.Size = new System.Drawing.Size(30, 30);
            this.sbButton_shiftUp.TabIndex = 0;
            this.sbButton_shiftUp.UseVisualStyleBackColor = true;
            this.sbButton_shiftUp.Click += this.sbButton_shiftUp_Click;
            // 
            // sbButton_shiftLeft
            // 
            this.sbButton_shiftLeft.Image = Properties.Resources._24_arrLeft;
            this.sbButton_shiftLeft.Location = new System.Drawing.Point(8, 35);
            this.sbButton_shiftLeft.Name = "sbButton_shiftLeft";
            this.sbButton_shiftLeft.Size = new System.Drawing.Size(30, 30);
            this.sbButton_shiftLeft.TabIndex = 1;
            this.sbButton_shiftLeft.UseVisualStyleBackColor = true;
            this.sbButton_shiftLeft.Click += this.sbButton_shiftLeft_Click;
            // 
            // sbButton_shiftRight
            // 
            this.sbButton_shiftRight.Image = Properties.Resources._24_arrRight;
            this.sbButton_shiftRight.Location = new System.Drawing.Point(78, 35);
            this.sbButton_shiftRight.Name = "sbButton_shiftRight";
            this.sbButton_shiftRight.Size = new System.Drawing.Size(30, 30);
            this.sbButton_shiftRight.TabIndex = 2;
            this.sbButton_shiftRight.UseVisualStyleBackColor = true;
            this.sbButton_shiftRight.Click += this.sbButton_shiftRight_Click;
            // 
            // sbButton_shiftDown
            // 
            this.sbButton_shiftDown.Image = Properties.Resources._24_arrDown;
            this.sbButton_shiftDown.Location = new System.Drawing.Point(43, 67);
            this.sbButton_shiftDown.Name = "sbButton_shiftDown";
            this.sbButton_shiftDown.Size = new System.Drawing.Size(30, 30);
            this.sbButton_shiftDown.TabIndex = 3;
            this.sbButton_shiftDown.UseVisualStyleBackColor = true;
            this.sbButton_shiftDown.Click += this.sbButton_shiftDown_Click;
            // 
            // sbLabel_shiftUnit
            // 
            this.sbLabel_shiftUnit.Location = new System.Drawing.Point(2, 100);
            this.sbLabel_shiftUnit.Name = "sbLabel_shiftUnit";
            this.sbLabel_shiftUnit.Size = new System.Drawing.Size(46, 20);
            this.sbLabel_shiftUnit.Text = "Unit";
            this.sbLabel_shiftUnit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sbNumericUpDown_unit
            // 
            this.sbNumericUpDown_unit.Location = new System.Drawing.Point(50, 99);
            this.sbNumericUpDown_unit.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.sbNumericUpDown_unit.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.sbNumericUpDown_unit.Name = "sbNumericUpDown_unit";
            this.sbNumericUpDown_unit.Size = new System.Drawing.Size(62, 20);
            this.sbNumericUpDown_unit.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // captionBar_timeline
            // 
            this.captionBar_timeline.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.captionBar_timeline.Dock = System.Windows.Forms.DockStyle.Top;
            this.captionBar_timeline.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.captionBar_timeline.Name = "captionBar_timeline";
            this.captionBar_timeline.Size = new System.Drawing.Size(630, 24);
            this.captionBar_timeline.Text = "Timeline";
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbToolStripButton_addFrame,
            this.sbToolStripButton_addLayer,
            this.sbToolStripButton_addMask,
            this.toolStripSeparator4,
            this.sbToolStripButton_copy,
            this.sbToolStripButton_paste,
            this.sbToolStripButton_delete,
            this.toolStripSeparator3,
            this.sbToolStripButton_play,
            this.sbToolStripButton_stop,
            this.sbToolStripButton_loop,
            this.toolStripSeparator1,
            this.toolStripLabel_playTime});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(630, 31);
            // 
            // sbToolStripButton_addFrame
            // 
            this.sbToolStripButton_addFrame.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_addFrame.Image = Properties.Resources.ad_flame;
            this.sbToolStripButton_addFrame.Text = "Add key frame (right click: remove the last one)";
            this.sbToolStripButton_addFrame.MouseDown += this.sbToolStripButton_addFrame_MouseDown;
            // 
            // sbToolStripButton_addLayer
            // 
            this.sbToolStripButton_addLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_addLayer.Image = Properties.Resources.ad_layer;
            this.sbToolStripButton_addLayer.Text = "Add layer (right click: remove the last one)";
            this.sbToolStripButton_addLayer.MouseDown += this.sbToolStripButton_addLayer_MouseDown;
            // 
            // sbToolStripButton_addMask
            // 
            this.sbToolStripButton_addMask.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_addMask.Image = Properties.Resources.ad_mask;
            this.sbToolStripButton_addMask.Text = "Add mask layer";
            this.sbToolStripButton_addMask.MouseDown += this.sbToolStripButton_addMask_MouseDown;
            // 
            // sbToolStripButton_copy
            // 
            this.sbToolStripButton_copy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_copy.Image = Properties.Resources._24_copy;
            this.sbToolStripButton_copy.Text = "Copy";
            this.sbToolStripButton_copy.Click += this.ToolStripMenuItem_copy_Click;
            // 
            // sbToolStripButton_paste
            // 
            this.sbToolStripButton_paste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_paste.Image = Properties.Resources._24_paste;
            this.sbToolStripButton_paste.Text = "Paste";
            this.sbToolStripButton_paste.Click += this.ToolStripMenuItem_paste_Click;
            // 
            // sbToolStripButton_delete
            // 
            this.sbToolStripButton_delete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_delete.Image = Properties.Resources._24_trash;
            this.sbToolStripButton_delete.Text = "Delete";
            this.sbToolStripButton_delete.Click += this.toolStripMenuItem_delete_Click;
            // 
            // sbToolStripButton_play
            // Text holds the play and pause captions split at '/' (see the constructor).
            // 
            this.sbToolStripButton_play.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_play.Image = Properties.Resources.play;
            this.sbToolStripButton_play.Text = "Play/Pause";
            this.sbToolStripButton_play.Click += this.sbToolStripButton_play_Click;
            // 
            // sbToolStripButton_stop
            // 
            this.sbToolStripButton_stop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_stop.Image = Properties.Resources.stop;
            this.sbToolStripButton_stop.Text = "Stop";
            this.sbToolStripButton_stop.Click += this.sbToolStripButton_stop_Click;
            // 
            // sbToolStripButton_loop
            // 
            this.sbToolStripButton_loop.CheckOnClick = true;
            this.sbToolStripButton_loop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sbToolStripButton_loop.Image = Properties.Resources.repeat;
            this.sbToolStripButton_loop.Text = "Loop";
            this.sbToolStripButton_loop.Click += this.sbToolStripButton_loop_Click;
            // 
            // toolStripLabel_playTime
            // 
            this.toolStripLabel_playTime.Text = "0:00:00.000";
            // 
            // sbTrackBar_playTime
            // Lies over toolStrip1 right of the play-time label; its Layout handler keeps it there.
            // 
            this.sbTrackBar_playTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sbTrackBar_playTime.AutoSize = false;
            this.sbTrackBar_playTime.Location = new System.Drawing.Point(420, 27);
            this.sbTrackBar_playTime.Maximum = 1;
            this.sbTrackBar_playTime.Name = "sbTrackBar_playTime";
            this.sbTrackBar_playTime.Size = new System.Drawing.Size(206, 26);
            this.sbTrackBar_playTime.TickStyle = System.Windows.Forms.TickStyle.None;
            this.sbTrackBar_playTime.ValueChanged += this.sbTrackBar_playTime_ValueChanged;
            this.sbTrackBar_playTime.Layout += this.sbTrackBar_playTime_Layout;
            // 
            // dataGridView_timeline
            // 
            this.dataGridView_timeline.AllowUserToAddRows = false;
            this.dataGridView_timeline.AllowUserToDeleteRows = false;
            this.dataGridView_timeline.AllowUserToOrderColumns = false;
            this.dataGridView_timeline.AllowUserToResizeRows = false;
            this.dataGridView_timeline.BackgroundColor = System.Drawing.SystemColors.ControlDark;
            // The default styles are edited in place: Mono paints a replaced style without a font.
            this.dataGridView_timeline.ColumnHeadersDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridView_timeline.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_timeline.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_timeline.EnableHeadersVisualStyles = false;
            this.dataGridView_timeline.Name = "dataGridView_timeline";
            this.dataGridView_timeline.RowHeadersWidth = 120;
            this.dataGridView_timeline.Size = new System.Drawing.Size(630, 231);
            this.dataGridView_timeline.Tag = "EffectEditPanel_Timeline";
            this.dataGridView_timeline.CellContentClick += this.dataGridView_timeline_CellContentClick;
            this.dataGridView_timeline.CellEndEdit += this.dataGridView_timeline_CellEndEdit;
            this.dataGridView_timeline.CellMouseClick += this.dataGridView_timeline_CellMouseClick;
            this.dataGridView_timeline.RowHeaderMouseClick += this.dataGridView_timeline_RowHeaderMouseClick;
            this.dataGridView_timeline.RowHeaderMouseDoubleClick += this.dataGridView_timeline_RowHeaderMouseDoubleClick;
            this.dataGridView_timeline.RowPostPaint += this.dataGridView_timeline_RowPostPaint;
            this.dataGridView_timeline.Scroll += this.dataGridView_timeline_Scroll;
            this.dataGridView_timeline.SelectionChanged += this.dataGridView_timeline_SelectionChanged;
            this.dataGridView_timeline.KeyDown += this.dataGridView_timeline_KeyDown;
            // 
            // sbTextBox_rename
            // Shown over a layer row header while renaming (see RowHeaderMouseDoubleClick).
            // 
            this.sbTextBox_rename.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sbTextBox_rename.Location = new System.Drawing.Point(3, 90);
            this.sbTextBox_rename.Name = "sbTextBox_rename";
            this.sbTextBox_rename.Size = new System.Drawing.Size(116, 20);
            this.sbTextBox_rename.Visible = false;
            this.sbTextBox_rename.KeyDown += this.sbTextBox_rename_KeyDown;
            this.sbTextBox_rename.Leave += this.sbTextBox_rename_Leave;
            // 
            // captionBar_properties
            // 
            this.captionBar_properties.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.captionBar_properties.Dock = System.Windows.Forms.DockStyle.Top;
            this.captionBar_properties.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.captionBar_properties.Name = "captionBar_properties";
            this.captionBar_properties.Size = new System.Drawing.Size(266, 24);
            this.captionBar_properties.Text = "Properties";
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.dataGridView_Properties);
            this.splitContainer2.Panel2.Controls.Add(this.pictureBox_image);
            this.splitContainer2.Size = new System.Drawing.Size(266, 596);
            this.splitContainer2.SplitterDistance = 300;
            this.splitContainer2.Tag = "EffectEditPanel_Properties";
            // 
            // dataGridView_Properties
            // 
            this.dataGridView_Properties.AllowUserToAddRows = false;
            this.dataGridView_Properties.AllowUserToDeleteRows = false;
            this.dataGridView_Properties.AllowUserToResizeRows = false;
            this.dataGridView_Properties.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView_Properties.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView_Properties.ColumnHeadersVisible = false;
            this.dataGridView_Properties.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView_Properties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView_Properties.MultiSelect = false;
            this.dataGridView_Properties.Name = "dataGridView_Properties";
            this.dataGridView_Properties.RowHeadersVisible = false;
            this.dataGridView_Properties.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView_Properties.Size = new System.Drawing.Size(266, 300);
            this.dataGridView_Properties.Tag = "EffectEditPanel_PropertyGrid";
            this.dataGridView_Properties.InitializeComboBox += this.dataGridView_Properties_InitializeComboBox;
            this.dataGridView_Properties.CellBeginEdit += this.dataGridView_Properties_CellBeginEdit;
            this.dataGridView_Properties.CellValueChanged += this.dataGridView_Properties_CellValueChanged;
            this.dataGridView_Properties.CurrentCellDirtyStateChanged += this.dataGridView_Properties_CurrentCellDirtyStateChanged;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Property";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 110;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.HeaderText = "Value";
            this.Column2.Name = "Column2";
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pictureBox_image
            // 
            this.pictureBox_image.BackColor = System.Drawing.SystemColors.ControlDark;
            this.pictureBox_image.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox_image.Name = "pictureBox_image";
            this.pictureBox_image.Size = new System.Drawing.Size(266, 292);
            this.pictureBox_image.TabStop = false;
            this.pictureBox_image.Paint += this.pictureBox_image_Paint;
            this.pictureBox_image.MouseClick += this.pictureBox_image_MouseClick;
            // 
            // contextMenuStrip_dataGrid
            // 
            this.contextMenuStrip_dataGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_cut,
            this.ToolStripMenuItem_copy,
            this.ToolStripMenuItem_paste,
            this.toolStripMenuItem_delete,
            this.ToolStripMenuItem_cutFrame,
            this.ToolStripMenuItem_copyFrame,
            this.ToolStripMenuItem_pasteFrame,
            this.ToolStripMenuItem_pasteInsertFrame,
            this.ToolStripMenuItem_insertFrame,
            this.ToolStripMenuItem_deleteFrame,
            this.toolStripMenuItem_cutLayer,
            this.toolStripMenuItem_copyLayer,
            this.toolStripMenuItem_pasteLayer,
            this.toolStripMenuItem_pasteInsertLayer,
            this.ToolStripMenuItem_insertLayer,
            this.ToolStripMenuItem_insertMaskLayer,
            this.ToolStripMenuItem_deleteLayer,
            this.toolStripMenuItem_upLayer,
            this.toolStripMenuItem_downLayer});
            this.contextMenuStrip_dataGrid.Name = "contextMenuStrip_dataGrid";
            this.contextMenuStrip_dataGrid.Size = new System.Drawing.Size(200, 422);
            // 
            // ToolStripMenuItem_cut
            // 
            this.ToolStripMenuItem_cut.Text = "Cut";
            this.ToolStripMenuItem_cut.Click += this.ToolStripMenuItem_cut_Click;
            // 
            // ToolStripMenuItem_copy
            // 
            this.ToolStripMenuItem_copy.Image = Properties.Resources._24_copy;
            this.ToolStripMenuItem_copy.Text = "Copy";
            this.ToolStripMenuItem_copy.Click += this.ToolStripMenuItem_copy_Click;
            // 
            // ToolStripMenuItem_paste
            // 
            this.ToolStripMenuItem_paste.Image = Properties.Resources._24_paste;
            this.ToolStripMenuItem_paste.Text = "Paste";
            this.ToolStripMenuItem_paste.Click += this.ToolStripMenuItem_paste_Click;
            // 
            // toolStripMenuItem_delete
            // 
            this.toolStripMenuItem_delete.Image = Properties.Resources.icon_trash;
            this.toolStripMenuItem_delete.Text = "Delete";
            this.toolStripMenuItem_delete.Click += this.toolStripMenuItem_delete_Click;
            // 
            // ToolStripMenuItem_cutFrame
            // 
            this.ToolStripMenuItem_cutFrame.Text = "Cut key frame";
            this.ToolStripMenuItem_cutFrame.Click += this.ToolStripMenuItem_cutFrame_Click;
            // 
            // ToolStripMenuItem_copyFrame
            // 
            this.ToolStripMenuItem_copyFrame.Image = Properties.Resources._24_copy;
            this.ToolStripMenuItem_copyFrame.Text = "Copy key frame";
            this.ToolStripMenuItem_copyFrame.Click += this.ToolStripMenuItem_copy_Click;
            // 
            // ToolStripMenuItem_pasteFrame
            // 
            this.ToolStripMenuItem_pasteFrame.Image = Properties.Resources._24_paste;
            this.ToolStripMenuItem_pasteFrame.Text = "Paste key frame";
            this.ToolStripMenuItem_pasteFrame.Click += this.ToolStripMenuItem_paste_Click;
            // 
            // ToolStripMenuItem_pasteInsertFrame
            // 
            this.ToolStripMenuItem_pasteInsertFrame.Text = "Insert copied key frame";
            this.ToolStripMenuItem_pasteInsertFrame.Click += this.ToolStripMenuItem_pasteInsertFrame_Click;
            // 
            // ToolStripMenuItem_insertFrame
            // 
            this.ToolStripMenuItem_insertFrame.Image = Properties.Resources.icon_add;
            this.ToolStripMenuItem_insertFrame.Text = "Insert key frame";
            this.ToolStripMenuItem_insertFrame.Click += this.toolStripMenuItem_insertFrame_Click;
            // 
            // ToolStripMenuItem_deleteFrame
            // 
            this.ToolStripMenuItem_deleteFrame.Image = Properties.Resources.icon_trash;
            this.ToolStripMenuItem_deleteFrame.Text = "Delete key frame";
            this.ToolStripMenuItem_deleteFrame.Click += this.toolStripMenuItem_delete_Click;
            // 
            // toolStripMenuItem_cutLayer
            // 
            this.toolStripMenuItem_cutLayer.Text = "Cut layer";
            this.toolStripMenuItem_cutLayer.Click += this.toolStripMenuItem_cutLayer_Click;
            // 
            // toolStripMenuItem_copyLayer
            // 
            this.toolStripMenuItem_copyLayer.Image = Properties.Resources._24_copy;
            this.toolStripMenuItem_copyLayer.Text = "Copy layer";
            this.toolStripMenuItem_copyLayer.Click += this.ToolStripMenuItem_copy_Click;
            // 
            // toolStripMenuItem_pasteLayer
            // 
            this.toolStripMenuItem_pasteLayer.Image = Properties.Resources._24_paste;
            this.toolStripMenuItem_pasteLayer.Text = "Paste layer";
            this.toolStripMenuItem_pasteLayer.Click += this.toolStripMenuItem_pasteLayer_Click;
            // 
            // toolStripMenuItem_pasteInsertLayer
            // 
            this.toolStripMenuItem_pasteInsertLayer.Text = "Insert copied layer";
            this.toolStripMenuItem_pasteInsertLayer.Click += this.toolStripMenuItem_pasteInsertLayer_Click;
            // 
            // ToolStripMenuItem_insertLayer
            // 
            this.ToolStripMenuItem_insertLayer.Image = Properties.Resources.icon_add;
            this.ToolStripMenuItem_insertLayer.Text = "Insert layer";
            this.ToolStripMenuItem_insertLayer.Click += this.ToolStripMenuItem_insertLayer_Click;
            // 
            // ToolStripMenuItem_insertMaskLayer
            // 
            this.ToolStripMenuItem_insertMaskLayer.Image = Properties.Resources.ad_mask;
            this.ToolStripMenuItem_insertMaskLayer.Text = "Insert mask layer";
            this.ToolStripMenuItem_insertMaskLayer.Click += this.ToolStripMenuItem_insertLayer_Click;
            // 
            // ToolStripMenuItem_deleteLayer
            // 
            this.ToolStripMenuItem_deleteLayer.Image = Properties.Resources.icon_trash;
            this.ToolStripMenuItem_deleteLayer.Text = "Delete layer";
            this.ToolStripMenuItem_deleteLayer.Click += this.toolStripMenuItem_delete_Click;
            // 
            // toolStripMenuItem_upLayer
            // 
            this.toolStripMenuItem_upLayer.Image = Properties.Resources._24_arrUp;
            this.toolStripMenuItem_upLayer.Text = "Move layer up";
            this.toolStripMenuItem_upLayer.Click += this.toolStripMenuItem_upLayer_Click;
            // 
            // toolStripMenuItem_downLayer
            // 
            this.toolStripMenuItem_downLayer.Image = Properties.Resources._24_arrDown;
            this.toolStripMenuItem_downLayer.Text = "Move layer down";
            this.toolStripMenuItem_downLayer.Click += this.toolStripMenuItem_downLayer_Click;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // timer1
            // 
            this.timer1.Interval = 15;
            this.timer1.Tick += this.timer1_Tick;
            // 
            // EffectEditPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.splitContainer1);
            this.Name = "EffectEditPanel";
            this.Size = new System.Drawing.Size(900, 620);
            this.Load += this.EffectEditPanel_Load;
            this.panel_scroll.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.PerformLayout();
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_title)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_timeline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_timeline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbTrackBar_playTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.captionBar_properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_image)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbNumericUpDown_unit)).EndInit();
            this.contextMenuStrip_dataGrid.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
