/*
 * Registers a resource tool for NSprite and, when asked for its dialog, opens either a sprite
 * editor (for a sprite-set edit panel parent) or an effect tool. SpriteEdit hosts an
 * EffectEditPanel and forwards its preview properties to that panel. It snapshots the edited ROM
 * into a memory stream through the catalog when it opens. It detects edits by saving the ROM again
 * and comparing bytes with that snapshot, which enables or disables Apply. Apply replaces the
 * snapshot, and a cancelled close may reload the catalog from it. Preview settings are copied in
 * from the caller's EditSettings at construction and written back on close.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Tool;

using RomItem = Yukar.Common.Rom.RomItem;
using Util = Yukar.Common.Util;
using RomCategory = Yukar.Common.Rom.RomCategory;
using System;
using System.Drawing;

namespace EffectEditorPlugin
{
    public class PluginDef : Yukar.Common.Plugin.PluginDef
    {
        /// <summary>プラグインの種別を返します</summary>
        public override PluginType GetPluginType()
        {
            return PluginType.ResourceTool; // Sprite
        }

        /// <summary>プラグインの名前を返します</summary>
        public override string GetName()
        {
            return Properties.Resources.PluginName;
        }
        /// <summary>プラグインの説明を返します</summary>
        public override string GetDescription()
        {
            return Properties.Resources.str_Description;
        }


        /// <summary>編集用ダイアログを表示します</summary>
        /// <remarks>詳細設定に表示します</remarks>
        /// <param name="parent">親ウィンドウを指定します</param>
        public override DialogResult ShowDialog(IWin32Window parent)
        {
            DialogResult result;
            // The parent's type picks the dialog: a sprite-set edit panel gets SpriteEdit with
            // that panel's shared settings, and any other parent gets EffectTool.
            if (parent is NSpriteSetEditPanel)
            {
                // The using block disposes the form once the modal dialog returns, which runs the
                // form's Dispose override.
                using (SpriteEdit edit = new SpriteEdit(this, ((NSpriteSetEditPanel)parent).editSettings))
                    result = edit.ShowDialog(parent);
            }
            else
            {
                using (EffectTool tool = new EffectTool(this))
                    result = tool.ShowDialog(parent);
            }
            return result;
        }

        /// <summary>プラグインのアイコンを返します</summary>
        public override Image GetIcon()
        {
            return Properties.Resources.icon_efc;
        }

        /// <summary>プラグインが扱うResourceの型を返します</summary>
        public override Type GetRelativeType()
        {
            // NSprite is the resource type this plugin reports as its relative type.
            return typeof(NSprite);
        }
    }

    /// <summary>
    /// A modal form for editing one sprite set, which reports edits back to the catalog through the
    /// snapshot and compare logic below.
    /// </summary>
    public class SpriteEdit : SBControl.SBEditorForm, IEditPanelOwner
    {
        private EffectEditPanel editPanel = null;

        public Texture BackgroundTexture
        {
            get { return editPanel.BackgroundTexture; }
            set { editPanel.BackgroundTexture = value; }
        }
        public Texture TargetTexture
        {
            get { return editPanel.TargetTexture; }
            set { editPanel.TargetTexture = value; }
        }
        public float PreviewScale
        {
            get { return editPanel.PreviewScale; }
            set { editPanel.PreviewScale = value; }
        }
        public bool ScreenMarkerEnabled
        {
            get { return editPanel.ScreenMarkerEnabled; }
            set { editPanel.ScreenMarkerEnabled = value; }
        }
        public bool LayerMarkerEnabled
        {
            get { return editPanel.LayerMarkerEnabled; }
            set { editPanel.LayerMarkerEnabled = value; }
        }
        public bool TargetEnabled
        {
            get { return editPanel.TargetEnabled; }
            set { editPanel.TargetEnabled = value; }
        }
        public bool BackgroundEnabled
        {
            get { return editPanel.BackgroundEnabled; }
            set { editPanel.BackgroundEnabled = value; }
        }
        public bool Loop
        {
            get { return editPanel.Loop; }
            set { editPanel.Loop = value; }
        }

 
        /// <summary>
        /// Serialized copy of romList, taken at construction and again at each Apply, used as the
        /// baseline for change checks and for restoring on cancel.
        /// </summary>
        private System.IO.MemoryStream backup;

        /// <summary>
        /// Set by Apply so that a non-user Cancel close still reports OK.
        /// </summary>
        private bool useApply = false;

        /// <summary>
        /// Holds only the single ROM being edited, so every save and compare covers just that item.
        /// </summary>
        private List<RomItem> romList = new List<RomItem>();

        private FormUtil util = new FormUtil();

        private NSpriteSetEditPanel.EditSettings editSettings;

        private System.ComponentModel.IContainer components = null;

        public SpriteEdit(PluginDef def, NSpriteSetEditPanel.EditSettings editSettings)
        {
            // This is a static field shared with EffectTool, so the most recent dialog's
            // definition wins.
            EffectTool.selfDef = def;
            this.editSettings = editSettings;

            var sprite_set = editSettings.CurrentRom;

            InitializeComponent();
            util.initialize(this, FormStartPosition.CenterParent, false);

            // ここでプレビュー用UIを用意する
            editPanel = new EffectEditPanel(sprite_set, "SpriteEdit_");
            // Registers this form as the panel's IEditPanelOwner, whose members are the
            // setTabName, refresh and setToModified methods below.
            editPanel.setOwner(this);

            editPanel.Dock = DockStyle.Fill;
            this.Controls.Add(editPanel);
            // Moves the filled panel to z-order index 1 among the form's controls, which affects
            // how docking shares space.
            this.Controls.SetChildIndex(editPanel, 1);

            backup = new MemoryStream();

            romList.Add(sprite_set);
            // The snapshot is taken before any edit can happen, so the first comparison measures
            // from the ROM as it was when the form opened.
            CatalogManager.getSelf().catalog.save(romList, backup);

            EnableApplyButton = false;

            // A positive PreviewScale means FormClosing has stored settings before; on a first
            // open the scale is zero and the panel keeps its own defaults.
            if (editSettings.PreviewScale > 0.0)
            {
                this.BackgroundTexture = editSettings.BackgroundTexture;
                this.TargetTexture = editSettings.TargetTexture;
                this.PreviewScale = editSettings.PreviewScale;
                this.ScreenMarkerEnabled = editSettings.ScreenMarkerEnabled;
                this.LayerMarkerEnabled = editSettings.LayerMarkerEnabled;
                this.TargetEnabled = editSettings.TargetEnabled;
                this.BackgroundEnabled = editSettings.BackgroundEnabled;
                this.Loop = editSettings.Loop;
            }
        }

        public void setTabName(EditPanel panel, string name)
        {
        }

        public void refresh()
        {
        }

        public void setToModified()
        {
            // When the Apply button is hidden, this skips the save and compare entirely.
            if (ShowApplyButton)
            {
                using (MemoryStream tmp = new MemoryStream())
                {
                    CatalogManager.getSelf().catalog.save(romList, tmp);
                    // A nonzero compareBinary result means the bytes differ from the snapshot, so
                    // Apply is enabled only while unapplied edits exist.
                    EnableApplyButton = Util.compareBinary(backup, tmp) != 0;
                }
            }
        }

        private void SpriteEdit_FormClosing(object sender, FormClosingEventArgs e)
        {
            // These settings are written back on every close, including a cancelled one, so the
            // next open can restore them through the PreviewScale check.
            editSettings.BackgroundTexture = BackgroundTexture;
            editSettings.TargetTexture = TargetTexture;
            editSettings.PreviewScale = PreviewScale;
            editSettings.ScreenMarkerEnabled = ScreenMarkerEnabled;
            editSettings.LayerMarkerEnabled = LayerMarkerEnabled;
            editSettings.TargetEnabled = TargetEnabled;
            editSettings.BackgroundEnabled = BackgroundEnabled;
            editSettings.Loop = Loop;

            if (DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                // Any close reason other than UserClosing goes straight to the restore path
                // without asking.
                bool overwriteRom = (e.CloseReason != CloseReason.UserClosing);

                if (overwriteRom)
                {
                    //	ローム・カタログの再読込を抑制したとき
                    if (useApply)
                    {
                        //	適用を使ったので、最終ロームを見るためOKで閉じる
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                    }

                    //	それ以外はキャンセルを維持する
                }
                else
                {
                    //	ユーザーによるWindows閉じる アクションの場合
                    if (EnableApplyButton)
                    {
                        //	編集中に有効になる
                        //	反映されてなくて編集がある場合確認
                        using (MemoryStream tmp = new MemoryStream())
                        {
                            // Saves the ROM again, because EnableApplyButton alone may be stale.
                            CatalogManager.getSelf().catalog.save(romList, tmp);

                            //	有効な編集がある
                            if (Util.compareBinary(backup, tmp) != 0)
                            {
                                // The three answers behave as follows: Yes keeps the current
                                // catalog, Cancel aborts the close, and No restores the snapshot.
                                switch (MessageBox.Show(Properties.Resources.str_FileNotSaveError,
                                    Properties.Resources.str_Caution,
                                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation))
                                {
                                    case System.Windows.Forms.DialogResult.Yes:
                                        // Leaves overwriteRom false, so the restore below is
                                        // skipped and the edits stay in the catalog while the
                                        // result remains Cancel.
                                        break;

                                    case System.Windows.Forms.DialogResult.Cancel:
                                        // Keeps the form open, and the early return also skips
                                        // editPanel.onClose, so the panel stays usable.
                                        e.Cancel = true;
                                        return;

                                    default:
                                        //	Ｎｏの場合はフォームを閉じたいので同じ
                                        overwriteRom = true;
                                        // Treated like a non-user close, so the catalog is
                                        // restored from the snapshot.
                                        break;
                                }
                            }
                        }
                    }
                }

                //	反映していない場合もここで戻さないといけない
                if (overwriteRom && this.backup != null)
                {
                    // The snapshot's position is at its end after writing or comparing, so it must
                    // be rewound before loading.
                    backup.Seek(0, SeekOrigin.Begin);
                    // Reloads the last snapshot (from open or the last Apply), discarding later
                    // edits.
                    CatalogManager.getSelf().catalog.load(backup, Catalog.OVERWRITE_RULES.OR_BACKUP_MODIFIED);
                }
            }

            // 明示的にDisposeしないとGLを使ったコンポーネントはバグる
            if (editPanel != null)
            {
                // Runs on every close that is not aborted.
                this.editPanel.onClose();
            }
        }

        private void SpriteEdit_OnOK(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, which raises FormClosing with this
            // result.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void SpriteEdit_OnCancel(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void SpriteEdit_OnApply(object sender, System.EventArgs e)
        {
            this.Focus();

            // The old snapshot is closed and replaced by the current state, so later compares and
            // cancel restores start from the applied ROM.
            backup.Close();
            backup = new MemoryStream();
            CatalogManager.getSelf().catalog.save(romList, backup);

            EnableApplyButton = false;
            // Apply is disabled until setToModified sees a new difference.
            useApply = true;
        }

        /// <summary>
        /// Windowの標準ニュートラルボタンが押されたとき呼ばれます
        /// </summary>
        /// <param name="sender">呼び出し箇所</param>
        /// <param name="e">クリック情報</param>
        public override void CloseButton_ClickedHandler(object sender, MouseEventArgs e)
        {
            // DialogResult.Cancelとして処理
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // Closing with a Cancel result sends the form through the same FormClosing path as the
            // Cancel button.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components stays null unless a designer container is created, so this guard disposes
            // only what exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpriteEdit));
            this.SuspendLayout();
            // 
            // SpriteEdit
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CaptionImage = global::EffectEditorPlugin.Properties.Resources._24_animationtool;
            this.CaptionImageText = "Sprite Tool";
            resources.ApplyResources(this, "$this");
            this.Name = "SpriteEdit";
            this.ShowApplyButton = true;
            this.ShowCancelButton = true;
            this.ShowInTaskbar = false;
            this.ShowOKButton = true;
            this.OnOK += new System.EventHandler(this.SpriteEdit_OnOK);
            this.OnApply += new System.EventHandler(this.SpriteEdit_OnApply);
            this.OnCancel += new System.EventHandler(this.SpriteEdit_OnCancel);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpriteEdit_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
