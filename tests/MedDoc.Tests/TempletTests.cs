/*
 * Exercises template saving and the template manager: templates are saved straight through the
 * data layer or from a record, changed through TempletManageForm's menus and tree, and the stored
 * rows are reloaded to check share level, parent, name and the department default. Manage opens
 * the manager as a modal dialog and runs the test steps inside its message loop through
 * BeginInvoke, so the confirmation boxes those steps raise are answered from the DialogResult
 * values passed in, in order. Node finds and selects a tree node by TempletID, and each menu
 * action applies to the current selection, so a Node call comes before each ClickItem. ClickMenu,
 * CloseDocs and StartPageButton are shared with the other test classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Dialogs;
using JalleRix.MedDoc.Document;
using Xunit;

namespace MedDoc.Tests
{
    public class TempletTests
    {
        /// <summary>
        /// The item is checked while its drop-down is open and clicked after it has closed; a
        /// disabled item fails the test with the item's name.
        /// </summary>
        internal static void ClickMenu(string szMenu, string szItem)
        {
            object mainMenu = TestHost.Private<object>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "mainMenu");
            ToolStripMenuItem menu = TestHost.Private<ToolStripMenuItem>(mainMenu, szMenu);
            menu.ShowDropDown();
            ToolStripItem item = TestHost.Private<ToolStripItem>(menu, szItem);
            Assert.True(item.Enabled, szItem + " disabled");
            menu.HideDropDown();
            item.PerformClick();
        }

        /// <summary>Closes the open records without saving them.</summary>
        internal static void CloseDocs()
        {
            TestHost.Run(() =>
            {
                // A No answer is given only when some record needs saving, to decline saving; 0
                // then means every record was closed.
                if (TestHost.Ctrl.Documents.OfType<IDocumentForm>().Any(d => d.IsNeedSaved))
                    TestHost.Answer(DialogResult.No);
                Assert.Equal(0, TestHost.Ctrl.CloseAllDocuments());
            });
        }

        private static TempletInfo NewTemplet(string szCreator, string szDeptCode, string szDocTypeID, string szName,
            string szShareLevel, bool bFolder = false, string szParentID = "")
        {
            // The ID joins creator, type and a GUID with no dashes, for example D001_OP_MZBL_02_
            // followed by 32 hex digits, so each call gets a fresh ID across runs.
            TempletInfo templet = new TempletInfo
            {
                TempletID = string.Format("{0}_{1}_{2}", szCreator, szDocTypeID, Guid.NewGuid().ToString("N")),
                TempletName = szName, DocTypeID = szDocTypeID, ShareLevel = szShareLevel, IsFolder = bFolder,
                ParentID = szParentID, CreatorID = szCreator, CreatorName = szCreator, DeptCode = szDeptCode,
                DeptName = szDeptCode, CheckStatus = TempletCheckStatus.Passed
            };
            // Folders are saved with no content; any other template gets its own name plus a
            // newline as its text, which a later test looks for in a created record.
            Assert.Equal(0, DataAccess.SaveUserTemplet(templet, bFolder ? null : Encoding.UTF8.GetBytes(szName + "\n")));
            return templet;
        }

        private static TempletInfo Load(string szTempletID)
        {
            TempletInfo templet = null;
            DataAccess.GetUserTempletInfo(szTempletID, ref templet);
            return templet;
        }

        /// <summary>
        /// Depth-first search that tests a node before its children and returns the first match, or
        /// null when nothing matches.
        /// </summary>
        private static TreeNode FindNode(TreeNodeCollection nodes, Func<TreeNode, bool> match)
        {
            foreach (TreeNode node in nodes)
            {
                if (match(node)) return node;
                TreeNode found = FindNode(node.Nodes, match);
                if (found != null) return found;
            }
            return null;
        }

        private static TreeNode Node(Form form, string szTempletID)
        {
            TreeView tree = TestHost.Private<TreeView>(form, "treeView1");
            // Only nodes whose Tag is a TempletInfo can match, so grouping nodes are skipped.
            TreeNode node = FindNode(tree.Nodes, n => (n.Tag as TempletInfo)?.TempletID == szTempletID);
            // Selecting the node is what the next menu click acts on; when none is found the
            // previous selection stays.
            if (node != null) tree.SelectedNode = node;
            return node;
        }

        private static void ClickItem(Form form, string szItem)
        {
            TestHost.Private<ToolStripItem>(form, szItem).PerformClick();
        }

        /// <summary>Shows the template manager for a type as CreateNewDocForm does and runs the steps in it.</summary>
        private static void Manage(string szDocTypeID, Action<Form> steps, params DialogResult[] answers)
        {
            // the steps run in the dialog's own message loop, where the message boxes they raise get answered
            Exception error = null;
            // The callback returns None so the dialog stays open; the posted delegate runs once
            // its loop is pumping, and Cancel is set at the end so the dialog closes even after a
            // failure.
            TestHost.Answer(form =>
            {
                form.BeginInvoke((MethodInvoker)delegate
                {
                    try { steps(form); }
                    catch (Exception ex) { error = ex; }
                    form.DialogResult = DialogResult.Cancel;
                });
                return DialogResult.None;
            });
            // These answers follow the dialog's own and go to the boxes the steps raise, in order.
            foreach (DialogResult answer in answers) TestHost.Answer(answer);
            TestHost.Run(() =>
            {
                TempletManageForm dlg = new TempletManageForm();
                // Opened to manage rather than to save, for one document type.
                dlg.ShowAsSaveMode = false;
                dlg.DocTypeID = szDocTypeID;
                dlg.ShowDialog();
            });
            if (error != null) throw new Exception("steps in the template manager failed", error);
        }

        [Fact]
        public void Job08_SaveAsTempletAndManage()
        {
            TestHost.Login();
            // A tick-based suffix keeps the name apart from earlier runs, since the lookup below
            // expects exactly one match.
            string szName = "查房模板" + DateTime.Now.Ticks % 1000000;
            // Answers the save-as-template dialog by typing the name and pressing Save.
            TestHost.Answer(form =>
            {
                TestHost.Private<TextBox>(form, "txtTempletName").Text = szName;
                TestHost.Private<Button>(form, "btnSave").PerformClick();
                return form.DialogResult;
            });
            TestHost.Run(() =>
            {
                Assert.Equal(0, TestHost.Ctrl.CreateDocument("IP_BCJL_03", null));
                TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("TPLTEXT42");
                ClickMenu("menuFile", "mnuSaveAsTemplet");
            });
            List<TempletInfo> list = null;
            Assert.Equal(0, DataAccess.GetUserTempletInfos("D001", "IP_BCJL_03", string.Empty, ref list));
            TempletInfo templet = list.Single(t => t.TempletName == szName);
            // A template saved from a record starts with share level P.
            Assert.Equal("P", templet.ShareLevel);
            byte[] data = null;
            Assert.Equal(0, DataAccess.GetUserTemplet(templet.TempletID, ref data));
            Assert.Contains("TPLTEXT42", Encoding.UTF8.GetString(data));
            CloseDocs();

            // 管理模板 from the start page's drop-down of the type: rename and share with the department
            TestHost.Answer(form =>
            {
                TreeNode node = Node(form, templet.TempletID);
                Assert.NotNull(node);
                // Calls the label-edit handler directly with padded text; the stored name comes
                // back without the spaces, so the handler trims it.
                form.GetType().GetMethod("treeView1_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { null, new NodeLabelEditEventArgs(node, " 新名" + szName + " ") });
                ClickItem(form, "mnuShareDepart");
                // Cancel closes the manager; the rename and the share level are then checked from
                // the stored row.
                return DialogResult.Cancel;
            });
            TestHost.Run(() =>
            {
                TestHost.Ctrl.CreateDocument();
                ToolStripSplitButton button = StartPageButton("IP_BCJL", "IP_BCJL_03");
                button.ShowDropDown();
                // The manage item is found by its text prefix while the drop-down is open.
                ToolStripItem manage = button.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text.StartsWith("管理"));
                button.HideDropDown();
                manage.PerformClick();
                // After managing, the button's drop-down list is empty.
                Assert.Empty(button.DropDownItems);
            });
            templet = Load(templet.TempletID);
            Assert.Equal("新名" + szName, templet.TempletName);
            Assert.Equal("D", templet.ShareLevel);
        }

        [Fact]
        public void ShareLevel_VisibilityFolderCascadeMoveDeleteAndCreatorOnly()
        {
            TestHost.Login();
            TestHost.Messages.Clear();
            // Seven rows of one type: D001's folder with a child and a second folder, D002's
            // department and personal templates in 0301, and D003's department and hospital
            // templates in 0302.
            TempletInfo folder = NewTemplet("D001", "0301", "OP_MZBL_02", "目录F", "P", true);
            TempletInfo child = NewTemplet("D001", "0301", "OP_MZBL_02", "模板C", "P", false, folder.TempletID);
            TempletInfo folder2 = NewTemplet("D001", "0301", "OP_MZBL_02", "目录G", "P", true);
            TempletInfo deptOther = NewTemplet("D002", "0301", "OP_MZBL_02", "模板X", "D");
            TempletInfo personalOther = NewTemplet("D002", "0301", "OP_MZBL_02", "模板Y", "P");
            TempletInfo deptOtherDept = NewTemplet("D003", "0302", "OP_MZBL_02", "模板Z", "D");
            TempletInfo hospital = NewTemplet("D003", "0302", "OP_MZBL_02", "模板W", "H");
            Manage("OP_MZBL_02", form =>
            {
                // others' templates: department shares of the own department and hospital shares only
                Assert.Equal("我科其他人的模板", Node(form, deptOther.TempletID).Parent.Text);
                Assert.Equal("全院其他科的模板", Node(form, hospital.TempletID).Parent.Text);
                // Another user's personal template and another department's department share are
                // not shown.
                Assert.Null(Node(form, personalOther.TempletID));
                Assert.Null(Node(form, deptOtherDept.TempletID));
                // A template with a ParentID sits under its folder's node.
                Assert.Same(Node(form, folder.TempletID), Node(form, child.TempletID).Parent);

                Node(form, folder.TempletID);
                ClickItem(form, "mnuShareHospital");          // confirmed: the folder and all inside it
                Assert.Equal("H", Load(child.TempletID).ShareLevel);
                Node(form, deptOther.TempletID);
                ClickItem(form, "mnuSharePersonal");          // refused: another user's template

                // move C into G by dragging it there
                TreeView tree = TestHost.Private<TreeView>(form, "treeView1");
                TreeNode source = Node(form, child.TempletID), target = Node(form, folder2.TempletID);
                // The drop point is two pixels inside the target node, turned into screen
                // coordinates as DragEventArgs carries them.
                System.Drawing.Point point = tree.PointToScreen(new System.Drawing.Point(target.Bounds.X + 2, target.Bounds.Y + 2));
                // The drop handler is invoked directly with a DataObject that wraps the source
                // node.
                form.GetType().GetMethod("treeView1_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form,
                    new object[] { tree, new DragEventArgs(new DataObject(source), 0, point.X, point.Y, DragDropEffects.Move, DragDropEffects.Move) });
                Assert.Same(target, Node(form, child.TempletID).Parent);
                Assert.Equal(folder2.TempletID, Load(child.TempletID).ParentID);

                Node(form, deptOther.TempletID);
                ClickItem(form, "mnuDeleteTemplet");          // refused: another user's template
                Node(form, folder2.TempletID);
                ClickItem(form, "mnuDeleteTemplet");          // confirmed: the folder and all inside it
                Assert.Null(Node(form, child.TempletID));
            }, DialogResult.OK, DialogResult.OK, DialogResult.OK, DialogResult.OK);
            // Read after the dialog closed: the hospital share stayed, the refused change left
            // D002's row as it was, and deleting the folder removed its child as well.
            Assert.Equal("H", Load(folder.TempletID).ShareLevel);
            Assert.Equal("D", Load(deptOther.TempletID).ShareLevel);
            Assert.Null(Load(folder2.TempletID));
            Assert.Null(Load(child.TempletID));
            Assert.Contains(TestHost.Messages, m => m.Contains("您不能修改D002创建的模板的共享等级!"));
            Assert.Contains(TestHost.Messages, m => m.Contains("您不能删除D002创建的模板!"));
        }

        [Fact]
        public void DeptDefault_SetReplaceCancelRightsAndCreate()
        {
            TestHost.Login();
            TestHost.Messages.Clear();
            TempletInfo first = NewTemplet("D001", "0301", "IP_SSJL_01", "默认甲", "D");
            TempletInfo second = NewTemplet("D001", "0301", "IP_SSJL_01", "默认乙", "D");
            TempletInfo otherDept = NewTemplet("D003", "0302", "IP_SSJL_01", "外科丙", "H");
            Manage("IP_SSJL_01", form =>
            {
                Node(form, first.TempletID);
                ClickItem(form, "mnuSetDeptDefTemplet");
                Node(form, second.TempletID);
                ClickItem(form, "mnuSetDeptDefTemplet");      // replaces the first
                // The default is marked by a node font, so setting the second template clears the
                // first one's font.
                Assert.Null(Node(form, first.TempletID).NodeFont);
                Assert.NotNull(Node(form, second.TempletID).NodeFont);
                Node(form, otherDept.TempletID);
                ClickItem(form, "mnuSetDeptDefTemplet");      // refused: another department's
            }, DialogResult.OK, DialogResult.OK);
            string szDefault = null;
            Assert.Equal(0, DataAccess.GetDeptDefaultTemplet("0301", "IP_SSJL_01", ref szDefault));
            Assert.Equal(second.TempletID, szDefault);
            Assert.Contains(TestHost.Messages, m => m.Contains("您不能设置其他科室的默认模板!"));

            // a record created without a template comes from the department default
            TestHost.Run(() =>
            {
                // Passing null as the template makes the record start from the department default,
                // whose text is the name NewTemplet saved.
                Assert.Equal(0, TestHost.Ctrl.CreateDocument("IP_SSJL_01", null));
                string szText = null;
                TestHost.Ctrl.ActiveDocument.MedEditor.GetPureTextData(ref szText);
                Assert.Contains("默认乙", szText);
            });
            CloseDocs();

            // a user without the department template right may not change it
            TestHost.Login("D002");
            Manage("IP_SSJL_01", form =>
            {
                Node(form, second.TempletID);
                ClickItem(form, "mnuSetDeptDefTemplet");
            });
            Assert.Contains(TestHost.Messages, m => m.Contains("您没有科室模板编辑权限!"));

            // choosing the default again cancels it
            TestHost.Login();
            Manage("IP_SSJL_01", form =>
            {
                Node(form, second.TempletID);
                ClickItem(form, "mnuSetDeptDefTemplet");
                Assert.Null(Node(form, second.TempletID).NodeFont);
            });
            // 2 is returned once no default is stored for that department and type.
            Assert.Equal(2, DataAccess.GetDeptDefaultTemplet("0301", "IP_SSJL_01", ref szDefault));
        }

        /// <summary>Finds the start page's button of a document type, with its host type's tab active.</summary>
        internal static ToolStripSplitButton StartPageButton(string szHostTypeID, string szDocTypeID)
        {
            // The start page and its tab panel are reached by private field names; dynamic reads
            // TabButtons, Tag and ActiveTab without naming the panel's type.
            object startPage = TestHost.Private<object>(TestHost.Ctrl, "m_StartPageForm");
            dynamic tabPanel = TestHost.Private<object>(startPage, "m_TabPanel");
            foreach (dynamic tab in tabPanel.TabButtons)
            {
                // Activating the host type's tab shows its buttons; if several tabs match, the
                // last one stays active.
                if (((DocTypeInfo)tab.Tag).DocTypeID == szHostTypeID) tabPanel.ActiveTab = tab;
            }
            // First throws when no split button is tagged with the wanted type.
            return AllItems((Control)startPage).OfType<ToolStripSplitButton>()
                .First(b => (b.Tag as DocTypeInfo)?.DocTypeID == szDocTypeID);
        }

        /// <summary>
        /// Yields the items of every ToolStrip in the control tree, each strip's own items before
        /// those of its child controls.
        /// </summary>
        private static IEnumerable<ToolStripItem> AllItems(Control control)
        {
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
                foreach (ToolStripItem item in strip.Items) yield return item;
            foreach (Control child in control.Controls)
                foreach (ToolStripItem item in AllItems(child)) yield return item;
        }
    }
}
