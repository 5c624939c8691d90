/*
 * Base menu item that passes its own DropDownOpening event to an overridable OnDropDownOpening
 * hook. It finds the active document through the assigned MedDocCtrl and returns null when none is
 * assigned or the control has been disposed.
 */
namespace JalleRix.MedDoc.Menus {
    using JalleRix.MedDoc.Document;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class MdsMenuItem : ToolStripMenuItem {
        protected MedDocCtrl medDocCtrl;

        public MdsMenuItem( ) {
            this.DropDownOpening += new EventHandler(this.MdsMenuItem_DropDownOpening);
        }

        protected IDocumentForm GetActiveDocument( ) {
            if ((this.MedDocCtrl == null) || this.MedDocCtrl.IsDisposed) {
                return null;
            }
            return this.MedDocCtrl.ActiveDocument;
        }

        private void MdsMenuItem_DropDownOpening(object sender, EventArgs e) {
            this.OnDropDownOpening(e);
        }

        protected virtual void OnDropDownOpening(EventArgs e) {
        }

        [Browsable(false)]
        public Keys ShortcutKeys {
            get {
                return base.ShortcutKeys;
            }
            set {
                throw new Exception("该属性已被禁用,请通过KeysHelper类来设置!");
            }
        }

        public virtual MedDocCtrl MedDocCtrl {
            get {
                return this.medDocCtrl;
            }
            set {
                this.medDocCtrl = value;
            }
        }
    }
}
