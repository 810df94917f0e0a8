namespace EffectEditorPlugin.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EffectEditorPlugin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをすべてのリソース参照に対してオーバーライドします。
        ///   オーバーライドしたいスレッドの CurrentUICulture を設定します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap _24_animationtool {
            get {
                object obj = ResourceManager.GetObject("24_animationtool", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_arrDown {
            get {
                object obj = ResourceManager.GetObject("_24_arrDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_arrLeft {
            get {
                object obj = ResourceManager.GetObject("_24_arrLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_arrRight {
            get {
                object obj = ResourceManager.GetObject("_24_arrRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_arrUp {
            get {
                object obj = ResourceManager.GetObject("_24_arrUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_butMarker {
            get {
                object obj = ResourceManager.GetObject("_24_butMarker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_copy {
            get {
                object obj = ResourceManager.GetObject("24_copy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_csv_export {
            get {
                object obj = ResourceManager.GetObject("24_csv_export", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_csv_exportALL {
            get {
                object obj = ResourceManager.GetObject("24_csv_exportALL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_csv_import {
            get {
                object obj = ResourceManager.GetObject("24_csv_import", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_eyeclose {
            get {
                object obj = ResourceManager.GetObject("_24_eyeclose", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_eyehalfopen {
            get {
                object obj = ResourceManager.GetObject("_24_eyehalfopen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_eyeopen {
            get {
                object obj = ResourceManager.GetObject("_24_eyeopen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_image {
            get {
                object obj = ResourceManager.GetObject("24_image", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_lock {
            get {
                object obj = ResourceManager.GetObject("_24_lock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_mask {
            get {
                object obj = ResourceManager.GetObject("_24_mask", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_paste {
            get {
                object obj = ResourceManager.GetObject("24_paste", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_plus {
            get {
                object obj = ResourceManager.GetObject("24_plus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_plusBIG {
            get {
                object obj = ResourceManager.GetObject("24_plusBIG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_plusmotion {
            get {
                object obj = ResourceManager.GetObject("24_plusmotion", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_scroll {
            get {
                object obj = ResourceManager.GetObject("_24_scroll", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_trash {
            get {
                object obj = ResourceManager.GetObject("24_trash", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _24_unlock {
            get {
                object obj = ResourceManager.GetObject("_24_unlock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ad_flame {
            get {
                object obj = ResourceManager.GetObject("ad_flame", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ad_layer {
            get {
                object obj = ResourceManager.GetObject("ad_layer", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ad_mask {
            get {
                object obj = ResourceManager.GetObject("ad-mask", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_guide {
            get {
                object obj = ResourceManager.GetObject("btn_guide", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_scale {
            get {
                object obj = ResourceManager.GetObject("btn_scale", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_target {
            get {
                object obj = ResourceManager.GetObject("btn_target", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_add {
            get {
                object obj = ResourceManager.GetObject("icon_add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_close {
            get {
                object obj = ResourceManager.GetObject("icon_close", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_efc {
            get {
                object obj = ResourceManager.GetObject("icon_efc", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_load {
            get {
                object obj = ResourceManager.GetObject("icon_load", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_play {
            get {
                object obj = ResourceManager.GetObject("icon_play", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_save {
            get {
                object obj = ResourceManager.GetObject("icon_save", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_trash {
            get {
                object obj = ResourceManager.GetObject("icon_trash", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap mask_disabled {
            get {
                object obj = ResourceManager.GetObject("mask_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OrigCenter {
            get {
                object obj = ResourceManager.GetObject("OrigCenter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OrigFoot {
            get {
                object obj = ResourceManager.GetObject("OrigFoot", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OrigHead {
            get {
                object obj = ResourceManager.GetObject("OrigHead", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OrigPos {
            get {
                object obj = ResourceManager.GetObject("OrigPos", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OrigScreen {
            get {
                object obj = ResourceManager.GetObject("OrigScreen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pause {
            get {
                object obj = ResourceManager.GetObject("pause", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap play {
            get {
                object obj = ResourceManager.GetObject("play", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap repeat {
            get {
                object obj = ResourceManager.GetObject("repeat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap stop {
            get {
                object obj = ResourceManager.GetObject("stop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string str_AnimationPreview {
            get {
                return ResourceManager.GetString("str_AnimationPreview", resourceCulture);
            }
        }
        
        internal static string str_Caution {
            get {
                return ResourceManager.GetString("str_Caution", resourceCulture);
            }
        }
        
        internal static string str_CellChange {
            get {
                return ResourceManager.GetString("str_CellChange", resourceCulture);
            }
        }
        
        internal static string str_ColorChange {
            get {
                return ResourceManager.GetString("str_ColorChange", resourceCulture);
            }
        }
        
        internal static string str_ColorChangeMethod {
            get {
                return ResourceManager.GetString("str_ColorChangeMethod", resourceCulture);
            }
        }
        
        internal static string str_Confirm_DeleteRom {
            get {
                return ResourceManager.GetString("str_Confirm_DeleteRom", resourceCulture);
            }
        }
        
        internal static string str_DeleteCatalogItem {
            get {
                return ResourceManager.GetString("str_DeleteCatalogItem", resourceCulture);
            }
        }
        
        internal static string str_Description {
            get {
                return ResourceManager.GetString("str_Description", resourceCulture);
            }
        }
        
        internal static string str_Effect {
            get {
                return ResourceManager.GetString("str_Effect", resourceCulture);
            }
        }
        
        internal static string str_EffectEditor_DefaultBackground {
            get {
                return ResourceManager.GetString("str_EffectEditor_DefaultBackground", resourceCulture);
            }
        }
        
        internal static string str_EffectEditor_DefaultTarget {
            get {
                return ResourceManager.GetString("str_EffectEditor_DefaultTarget", resourceCulture);
            }
        }
        
        internal static string str_Empty {
            get {
                return ResourceManager.GetString("str_Empty", resourceCulture);
            }
        }
        
        internal static string str_Error_ExistName {
            get {
                return ResourceManager.GetString("str_Error_ExistName", resourceCulture);
            }
        }
        
        internal static string str_FileNotSaveError {
            get {
                return ResourceManager.GetString("str_FileNotSaveError", resourceCulture);
            }
        }
        
        internal static string str_Frame {
            get {
                return ResourceManager.GetString("str_Frame", resourceCulture);
            }
        }
        
        internal static string str_Layer {
            get {
                return ResourceManager.GetString("str_Layer", resourceCulture);
            }
        }
        
        internal static string str_MaskLayer {
            get {
                return ResourceManager.GetString("str_MaskLayer", resourceCulture);
            }
        }
        
        internal static string str_Motion {
            get {
                return ResourceManager.GetString("str_Motion", resourceCulture);
            }
        }
        
        internal static string str_MotionSet {
            get {
                return ResourceManager.GetString("str_MotionSet", resourceCulture);
            }
        }
        
        internal static string str_NoName {
            get {
                return ResourceManager.GetString("str_NoName", resourceCulture);
            }
        }
        
        internal static string str_NSprite {
            get {
                return ResourceManager.GetString("str_NSprite", resourceCulture);
            }
        }
        
        internal static string str_playTimeFormat {
            get {
                return ResourceManager.GetString("str_playTimeFormat", resourceCulture);
            }
        }
        
        internal static string str_PosChange {
            get {
                return ResourceManager.GetString("str_PosChange", resourceCulture);
            }
        }
        
        internal static string str_PosScaleChange {
            get {
                return ResourceManager.GetString("str_PosScaleChange", resourceCulture);
            }
        }
        
        internal static string str_RotateChange {
            get {
                return ResourceManager.GetString("str_RotateChange", resourceCulture);
            }
        }
        
        internal static string str_ScaleChange {
            get {
                return ResourceManager.GetString("str_ScaleChange", resourceCulture);
            }
        }
        
        internal static string str_selectResourceItems {
            get {
                return ResourceManager.GetString("str_selectResourceItems", resourceCulture);
            }
        }
        
        internal static string str_SpriteToolColumnNames {
            get {
                return ResourceManager.GetString("str_SpriteToolColumnNames", resourceCulture);
            }
        }
        
        internal static string str_TimelineTooltip {
            get {
                return ResourceManager.GetString("str_TimelineTooltip", resourceCulture);
            }
        }
        
        internal static string str_Warn_CantRemoveResourceInCreatingThumbnail {
            get {
                return ResourceManager.GetString("str_Warn_CantRemoveResourceInCreatingThumbnail", resourceCulture);
            }
        }
        
        internal static string str_Warn_DeleteRom {
            get {
                return ResourceManager.GetString("str_Warn_DeleteRom", resourceCulture);
            }
        }
        
        internal static string str_Warn_SystemResource {
            get {
                return ResourceManager.GetString("str_Warn_SystemResource", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap transparent_tile {
            get {
                object obj = ResourceManager.GetObject("transparent_tile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
