/*
 * Drives the running record program through TestHost and checks how records are created, opened,
 * merged, saved and closed. It reaches menus, tool strips, the start page, the reference list and
 * document forms by the names of their non-public members. Each test logs in, does every step that
 * touches controls through TestHost.Run, and in finally closes whatever it left open, answering No
 * to a save question. Dialog replies are set up with TestHost.Answer before the step that raises
 * the dialog. The private helpers at the end walk controls, tool strip items and tree nodes depth
 * first, and call private event handlers by reflection in place of real mouse input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JalleRix.CtrlsLib.TabControl;
using JalleRix.CtrlsLib.VirtualTreeView;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.DockForms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>
    /// Jobs 2, 3 and 5 (create, open, close records) and the document form rules they rest on.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>
        /// Opens the start page from the file menu and picks the 病程记录 tab. It then finds the split
        /// button whose DocTypeInfo has type IP_BCJL_02 and searches its drop-down, nested
        /// sub-menus included, for the templet item with the given TempletID. The drop-down is
        /// shown and hidden first, so any items its opening handlers add are there when AllItems
        /// searches. Clicking that item must give a new record of that type that holds the templet
        /// text.
        /// </summary>
        [Fact]
        public void Job02_CreateDocument_FromStartPageTemplet()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() => MenuItem("menuFile", "mnuOpenDoc").PerformClick());
                ToolStripItem templetItem = TestHost.Run(() =>
                {
                    StartPageForm startPage = TestHost.Private<StartPageForm>(TestHost.Ctrl, "m_StartPageForm");
                    TabPanel tabPanel = TestHost.Private<TabPanel>(startPage, "m_TabPanel");
                    // The start page must offer exactly these three tabs, in this order.
                    Assert.Equal(new[] { "入院记录", "病程记录", "出院记录" }, tabPanel.TabButtons.Select(t => t.Text));
                    tabPanel.ActiveTab = tabPanel.TabButtons.First(t => t.Text == "病程记录");
                    ToolStripSplitButton typeButton = Descendants(tabPanel.Container.Panel1).OfType<ToolStrip>()
                        .SelectMany(b => b.Items.OfType<ToolStripSplitButton>())
                        .First(b => ((DocTypeInfo)b.Tag).DocTypeID == "IP_BCJL_02");
                    typeButton.ShowDropDown();
                    typeButton.HideDropDown();
                    return AllItems(typeButton.DropDownItems)
                        .First(i => i.Tag is TempletInfo && ((TempletInfo)i.Tag).TempletID == "D001_IP_BCJL_02_20240101080100");
                });
                TestHost.Run(() => templetItem.PerformClick());

                // The created record is the active document, and its state must be New rather than
                // that of an opened stored record.
                IDocumentForm form = Active();
                Assert.Equal("IP_BCJL_02", form.Document.DocTypeID);
                Assert.Equal(DocumentState.New, form.Document.DocState);
                Assert.Contains("患者今日体温正常，咳嗽减轻", Text(form));
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// Checks which templet CreateDocument(type, null) takes in two login contexts. The first
        /// login passes user, patient and visit explicitly, and the second uses the argument-less
        /// default. A second create of a type allowed once per visit must reopen the stored record
        /// instead of making a new one.
        /// </summary>
        [Fact]
        public void CreateDocument_TypeTempletDeptDefaultAndSingleRecordType()
        {
            TestHost.Login("D001", "P001", "1");
            try
            {
                // No templet given: the department default templet of the type is taken.
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_RYJL_01", null)));
                Assert.Contains("既往史：否认高血压、冠心病史。", Text(Active()));
                CloseAll();

                // No department default: the type's own system templet.
                TestHost.Login();
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", null)));
                Assert.StartsWith("日常病程记录\n", Text(Active()));
                Assert.Equal(DocumentState.New, Active().Document.DocState);

                // A type allowed once per visit that already has a record opens that record for revision.
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_RYJL_01", null)));
                IDocumentForm form = Active();
                // The reopened record keeps its stored DocID, the set ID with suffix _1, and comes
                // up Edited, not New.
                Assert.Equal("P001_IP_RYJL_01_20240601090000_1", form.Document.DocID);
                Assert.Equal(DocumentState.Edited, form.Document.DocState);
                Assert.Contains("主诉：多饮、多尿3月", Text(form));
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// The argument-less CreateDocument brings up the start page. The test finds the node of
        /// set P001_IP_RYJL_01_20240601090000 at any depth of its tree and calls the private
        /// double-click handler with a text hit. That must open the record in a BaodianDocForm.
        /// </summary>
        [Fact]
        public void Job03_OpenDocument_FromStartPageRecordList()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() => TestHost.Ctrl.CreateDocument());
                TestHost.Run(() =>
                {
                    StartPageForm startPage = TestHost.Private<StartPageForm>(TestHost.Ctrl, "m_StartPageForm");
                    VirtualTree tree = TestHost.Private<VirtualTree>(startPage, "m_VirtualTree");
                    VirtualNode node = Nodes(tree.Nodes).First(n => n.Data is MedDocInfo
                        && ((MedDocInfo)n.Data).DocSetID == "P001_IP_RYJL_01_20240601090000");
                    Invoke(startPage, "VirtualTree_NodeMouseDoubleClick", tree, new VirtualTreeEventArgs(node, HitTestType.Text));
                });

                IDocumentForm form = Active();
                Assert.IsType<BaodianDocForm>(form);
                Assert.Equal("P001_IP_RYJL_01_20240601090000", form.Document.DocSetID);
                Assert.Contains("主诉：多饮、多尿3月", Text(form));
            }
            finally
            {
                CloseAll();
            }
        }

        [Fact]
        public void StartPage_MovingARecordSwapsItWithItsNeighbourInTheGroup()
        {
            TestHost.Login();
            // 入院记录 stands between two 病程记录 in the visit's order: 首次, 入院, 日常, the rest.
            MedDocList docs = null;
            DataAccess.GetDocInfos("P001", "2", "IP", DateTime.MinValue, string.Empty, ref docs);
            // original keeps the DocIDs in their stored order, so finally can write that order
            // back.
            List<string> original = docs.Select(d => d.DocID).ToList();
            string[] first = { "P001_IP_BCJL_01_20240601100000", "P001_IP_RYJL_01_20240601090000", "P001_IP_BCJL_02_20240602090000" };
            // Array.IndexOf gives -1 for sets outside first, and the uint cast turns that into
            // 4294967295, so those records sort after the three named ones. Example: first[0]
            // gives 0, first[1] gives 1, first[2] gives 2, and any other set gives 4294967295.
            // OrderBy is stable, so the remaining records keep their earlier relative order.
            DataAccess.UpdateDocOrder(docs.OrderBy(d => (uint)Array.IndexOf(first, d.DocSetID)).Select(d => d.DocID).ToList());
            try
            {
                TestHost.Run(() =>
                {
                    TestHost.Ctrl.CreateDocument();
                    StartPageForm startPage = TestHost.Private<StartPageForm>(TestHost.Ctrl, "m_StartPageForm");
                    VirtualTree tree = TestHost.Private<VirtualTree>(startPage, "m_VirtualTree");
                    // The 日常 record, first[2], is selected and moved up. Its neighbour in the
                    // group is first[0], not first[1] just above it, so the swap must give
                    // first[2], first[1], first[0] while the 入院记录 stays in the middle.
                    tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Data is MedDocInfo && ((MedDocInfo)n.Data).DocSetID == first[2]);
                    Invoke(startPage, "MoveUpButton_Click", null, EventArgs.Empty);
                });
                // Reads the stored order again, after the move.
                DataAccess.GetDocInfos("P001", "2", "IP", DateTime.MinValue, string.Empty, ref docs);
                Assert.Equal(new[] { first[2], first[1], first[0] }, docs.Select(d => d.DocSetID).Take(3));
            }
            finally
            {
                // The other tests find the visit's records in their earlier order.
                DataAccess.UpdateDocOrder(original);
                CloseAll();
            }
        }

        [Fact]
        public void OpenDocument_MergedViewFollowsRecordOrderAndRefreshes()
        {
            TestHost.Login();
            try
            {
                // 打印所有病历 lists the visit's records; 上级医师查房记录 is moved up before 日常病程记录.
                TestHost.Answer(f =>
                {
                    // The callback gets the dialog form. Clearing the grid's selection first
                    // leaves only the 上级医师查房记录 row selected when btnMoveUp is clicked. The
                    // dialog's DialogResult is returned as the answer.
                    DataGridView grid = TestHost.Private<DataGridView>(f, "dataGridView1");
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().First(r => ((MedDocInfo)r.Tag).DocSetID == "P001_IP_BCJL_03_20240603090000").Selected = true;
                    TestHost.Private<Button>(f, "btnMoveUp").PerformClick();
                    ((Button)f.Controls["btnCombinOpen"]).PerformClick();
                    return f.DialogResult;
                });
                // The callback is set up before the menu click that shows the dialog.
                TestHost.Run(() => MenuItem("menuFile", "mnuPrintAllDoc").PerformClick());

                IDocumentForm form = Active();
                Assert.True(form.Document.IsCombinDoc);
                string szText = Text(form);
                // The plain text marks each merged record with [doc <DocID>]. No part of the 入院记录
                // set may appear, and the three 病程记录 sets must come in the order 首次, 查房, 日常, which
                // shows the move in the dialog took effect.
                Assert.DoesNotContain("[doc P001_IP_RYJL_01", szText);
                int nFirst = szText.IndexOf("[doc P001_IP_BCJL_01_20240601100000_");
                int nRound = szText.IndexOf("[doc P001_IP_BCJL_03_20240603090000_");
                int nDaily = szText.IndexOf("[doc P001_IP_BCJL_02_20240602090000_");
                // szText is the failure message, so a wrong order shows the whole merged text.
                Assert.True(nFirst >= 0 && nFirst < nRound && nRound < nDaily, szText);

                // Revise one record in the merged view; 刷新当前合并显示文档 saves it first and shows the saved text.
                TestHost.Run(() =>
                {
                    // LocateToDocument is called with the form's Document.DocID before
                    // EditDocument. Messages is cleared so that a failing EditDocument shows only
                    // its own messages in the assertion.
                    Active().MedEditor.LocateToDocument(Active().Document.DocID);
                    TestHost.Messages.Clear();
                    short e = TestHost.Ctrl.EditDocument();
                    Assert.True(e == 0, string.Join("|", TestHost.Messages));
                    // FindNextText selects the old value, and InsertString then writes the new
                    // value where it was found.
                    Active().MedEditor.FindNextText("11.2mmol/L");
                    Active().MedEditor.InsertString("12.5mmol/L");
                });
                TestHost.Answer(DialogResult.Yes);
                TestHost.Run(() => ToolButton("toolbtnRefreshCombin").PerformClick());
                MedDocInfo latest = null;
                // GetLatestDocID gives the newest version of the 首次 set. The refreshed text must
                // carry that DocID and the new value, so it shows the version just saved.
                DataAccess.GetLatestDocID("P001_IP_BCJL_01_20240601100000", ref latest);
                Assert.Contains("[doc " + latest.DocID + "]", Text(Active()));
                Assert.Contains("12.5mmol/L", Text(Active()));
            }
            finally
            {
                CloseAll();
            }
        }

        [Fact]
        public void OpenDocument_PastVisitRecordFromRefDocumentList()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() => ToolButton("toolbtnRefDoc").PerformClick());
                TestHost.Run(() =>
                {
                    RefDocumentForm refForm = TestHost.Private<RefDocumentForm>(TestHost.Ctrl, "m_RefDocumentForm");
                    // Making the reference form the dock panel's active auto-hide content brings
                    // it into view. TestHost.Pump runs before its tree is read.
                    TestHost.Private<DockPanel>(TestHost.Ctrl, "dockPanel").ActiveAutoHideContent = refForm;
                });
                TestHost.Pump();
                TestHost.Run(() =>
                {
                    RefDocumentForm refForm = TestHost.Private<RefDocumentForm>(TestHost.Ctrl, "m_RefDocumentForm");
                    VirtualTree tree = TestHost.Private<VirtualTree>(refForm, "virtualTree1");
                    VirtualNode visit = tree.Nodes.Cast<VirtualNode>().First(n => ((VisitInfo)n.Data).ID == "1");
                    // The private AfterExpand handler for visit 1 is called before the search, so
                    // the visit's child nodes are there for the past record
                    // P001_PAST_20240120100000_1 to be found.
                    Invoke(refForm, "VirtualTree_AfterExpand", tree, new VirtualTreeEventArgs(visit, HitTestType.FoldIcon));
                    VirtualNode past = Nodes(visit.Nodes).First(n => n.Data is MedDocInfo
                        && ((MedDocInfo)n.Data).DocID == "P001_PAST_20240120100000_1");
                    Invoke(refForm, "VirtualTree_NodeMouseDoubleClick", tree, new VirtualTreeEventArgs(past, HitTestType.Text));
                });

                IDocumentForm form = Active();
                // A record of the past visit must open in a WinWordDocForm.
                Assert.IsType<WinWordDocForm>(form);
                Assert.Equal("P001_PAST_20240120100000_1", form.Document.DocID);
                Assert.Contains("Community acquired pneumonia, cured.", Text(form));
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// Writes text into a new IP_BCJL_03 record and answers Yes to the close prompt. It expects
        /// one DocClosed event carrying that DocID, the save prompt in Messages and no open
        /// documents. Reopening by DocID must bring the text back, which proves Yes stored it.
        /// </summary>
        [Fact]
        public void Job05_CloseDocument_YesSavesTheRecord()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_03", null));
                string szDocID = TestHost.Run(() =>
                {
                    Active().MedEditor.InsertString("主任医师查房：同意诊断。");
                    return Active().Document.DocID;
                });
                TestHost.Messages.Clear();
                List<string> closed = new List<string>();
                // The handler collects each closed DocID, so any count other than one fails the
                // check after the close.
                TestHost.Run(() => TestHost.Ctrl.DocClosed += (s, e) => closed.Add(e.DocID));
                TestHost.Answer(DialogResult.Yes);
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CloseDocument()));
                Assert.Equal(new[] { szDocID }, closed);

                Assert.Contains(TestHost.Messages, m => m.StartsWith("没有保存的改变"));
                Assert.Empty(TestHost.Run(() => TestHost.Ctrl.Documents));
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(szDocID)));
                Assert.Contains("主任医师查房：同意诊断。", Text(Active()));
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// Runs the close prompt through its three answers on one unsaved record. Cancel returns 2
        /// from CloseDocument and from CloseAllDocuments and leaves the record open and still
        /// needing a save. Yes with a save that cannot go through returns 1 and keeps the record
        /// open. No returns 0 and closes it without storing it.
        /// </summary>
        [Fact]
        public void CloseDocument_NoDiscardsCancelKeepsOpen()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_03", null));
                string szDocID = TestHost.Run(() =>
                {
                    Active().MedEditor.InsertString("不保存的内容");
                    return Active().Document.DocID;
                });

                TestHost.Answer(DialogResult.Cancel);
                Assert.Equal(2, TestHost.Run(() => TestHost.Ctrl.CloseDocument()));
                Assert.Equal(szDocID, Active().Document.DocID);
                Assert.True(TestHost.Run(() => Active().IsNeedSaved));

                TestHost.Answer(DialogResult.Cancel);
                Assert.Equal(2, TestHost.Run(() => TestHost.Ctrl.CloseAllDocuments()));
                Assert.Single(TestHost.Run(() => TestHost.Ctrl.Documents));

                // A record whose type is not found is not saved: Yes then keeps it open.
                FieldInfo docType = typeof(DocumentInfo).GetField("m_szDocTypeID", BindingFlags.NonPublic | BindingFlags.Instance);
                string szDocTypeID = TestHost.Run(() => Active().Document.DocTypeID);
                TestHost.Run(() => docType.SetValue(Active().Document, "NO_SUCH_TYPE"));
                TestHost.Answer(DialogResult.Yes);
                Assert.Equal(1, TestHost.Run(() => TestHost.Ctrl.CloseDocument()));
                Assert.Equal(szDocID, Active().Document.DocID);
                TestHost.Run(() => docType.SetValue(Active().Document, szDocTypeID));

                TestHost.Answer(DialogResult.No);
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CloseAllDocuments()));
                Assert.Empty(TestHost.Run(() => TestHost.Ctrl.Documents));
                MedDocInfo docInfo = null;
                // The test reads a return of 2 from GetDocInfo as the record not being in the
                // store, which means No discarded the new record.
                Assert.Equal(2, DataAccess.GetDocInfo(szDocID, false, ref docInfo));
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// Inserts a line with SetCursorPos(true), bolds it, saves, closes and reopens the record
        /// by DocID. The reopened text must equal the text before saving, the new line must follow
        /// the templet's last sentence, and the found text must still be bold.
        /// </summary>
        [Fact]
        public void Editor_BaodianForm_TempletTypeFormatSaveReopen()
        {
            TestHost.Login();
            try
            {
                TestHost.Run(() => TestHost.Ctrl.CreateDocument("IP_BCJL_02", "D001_IP_BCJL_02_20240101080100"));
                string szDocID = TestHost.Run(() =>
                {
                    IDocumentForm form = Active();
                    Assert.IsType<BaodianDocForm>(form);
                    form.MedEditor.SetCursorPos(true);
                    form.MedEditor.InsertString("加用二甲双胍。");
                    form.MedEditor.FindNextText("加用二甲双胍");
                    form.MedEditor.SetAsBold();
                    return form.Document.DocID;
                });
                // szText is read before saving, so the comparison after reopening shows the save
                // kept the text exactly.
                string szText = Text(Active());
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CloseDocument()));

                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(szDocID)));
                IDocumentForm reopened = Active();
                Assert.Equal(szDocID, reopened.Document.DocID);
                Assert.Equal(szText, Text(reopened));
                Assert.Contains("继续抗感染治疗。\n加用二甲双胍。", szText);
                Assert.True(TestHost.Run(() =>
                {
                    reopened.MedEditor.FindNextText("加用二甲双胍");
                    // TextStyle.Blod reports the style of the text that FindNextText selected.
                    return reopened.MedEditor.TextStyle.Blod;
                }));
            }
            finally
            {
                CloseAll();
            }
        }

        [Fact]
        public void Editor_SyviLorAndEMRPadXForms_ReviseSaveReopen()
        {
            TestHost.Login();
            try
            {
                // Each of the two stored sets is opened at its latest version, revised, saved and
                // reopened. The form class on reopening follows the record's FileType:
                // SyviLorDocForm for SYVILOR, EMRPadXDocForm otherwise.
                foreach (string szSetID in new[] { "P001_IP_BCJL_02_20240602090000", "P001_IP_BCJL_03_20240603090000" })
                {
                    MedDocInfo docInfo = null;
                    DataAccess.GetLatestDocID(szSetID, ref docInfo);
                    Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(docInfo.DocID)));
                    Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.EditDocument()));
                    TestHost.Run(() =>
                    {
                        Active().MedEditor.SetCursorPos(true);
                        Active().MedEditor.InsertString("复查血糖。");
                    });
                    string szText = Text(Active());
                    Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
                    // The DocID read after saving is the one reopened below and, for SYVILOR, the
                    // name of the exported file.
                    string szSavedID = Active().Document.DocID;
                    Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.CloseDocument()));

                    if (docInfo.FileType == "SYVILOR")
                    {
                        // the XML export of the structured record holds one DocBody, with its paragraphs in it
                        Assert.True(SaveTests.WaitFtpFile(szSavedID, "xml", true));
                        // The export lies under FTP_ROOT in P001/2 and is named by the saved DocID
                        // with .xml.
                        string szXml = System.IO.File.ReadAllText(System.IO.Path.Combine(SaveTests.FTP_ROOT, "P001", "2", szSavedID + ".xml"));
                        // IndexOf equals LastIndexOf only when <DocBody> occurs once or not at
                        // all. The next check needs it to open the paragraphs, so together the two
                        // checks require exactly one.
                        Assert.Equal(szXml.IndexOf("<DocBody>"), szXml.LastIndexOf("<DocBody>"));
                        Assert.Contains("<DocBody><ParaGraph", szXml);
                    }

                    Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(szSavedID)));
                    Assert.Equal(docInfo.FileType == "SYVILOR" ? typeof(SyviLorDocForm) : typeof(EMRPadXDocForm), Active().GetType());
                    Assert.Equal(szText, Text(Active()));
                    Assert.EndsWith("复查血糖。", szText);
                    TestHost.Run(() => TestHost.Ctrl.CloseDocument());
                }
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// A stored record opens ReadOnly and refuses InsertString with a non-zero return.
        /// mnuEditDoc makes it editable, and after SaveDocument it is ReadOnly again and refuses
        /// input once more.
        /// </summary>
        [Fact]
        public void Editor_ReadOnlyAfterSaveUntilRevised()
        {
            TestHost.Login();
            try
            {
                MedDocInfo docInfo = null;
                DataAccess.GetLatestDocID("P001_IP_RYJL_01_20240601090000", ref docInfo);
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(docInfo.DocID)));
                Assert.Equal(DocumentState.ReadOnly, Active().Document.DocState);
                Assert.NotEqual(0, TestHost.Run(() => Active().MedEditor.InsertString("x")));

                // 修订当前病历
                TestHost.Run(() =>
                {
                    MenuItem("menuFile", "mnuEditDoc").PerformClick();
                    Active().MedEditor.SetCursorPos(true);
                    Assert.Equal(0, Active().MedEditor.InsertString("查体：心肺无异常。"));
                });
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
                Assert.Equal(DocumentState.ReadOnly, Active().Document.DocState);
                Assert.NotEqual(0, TestHost.Run(() => Active().MedEditor.InsertString("y")));
            }
            finally
            {
                CloseAll();
            }
        }

        /// <summary>
        /// Reads the active document form through Run.
        /// </summary>
        private static IDocumentForm Active()
        {
            return TestHost.Run(() => TestHost.Ctrl.ActiveDocument);
        }

        /// <summary>
        /// Plain text of a form's editor, filled through the ref argument of GetPureTextData. Most
        /// checks in this class compare against this text.
        /// </summary>
        private static string Text(IDocumentForm form)
        {
            return TestHost.Run(() =>
            {
                string szText = null;
                form.MedEditor.GetPureTextData(ref szText);
                return szText;
            });
        }

        /// <summary>Closes what a test left open, discarding changes.</summary>
        private static void CloseAll()
        {
            // No is set up only when some open record needs saving, so that answer is there for
            // the save question the close may raise.
            if (TestHost.Run(() => TestHost.Ctrl.Documents.OfType<IDocumentForm>().Any(d => d.IsNeedSaved)))
                TestHost.Answer(DialogResult.No);
            TestHost.Run(() => TestHost.Ctrl.CloseAllDocuments());
        }

        /// <summary>
        /// Reaches a main menu item through the private toolPanelTop and mainMenu members. The menu
        /// is opened and closed first, so handlers that run on opening have run before the item is
        /// returned.
        /// </summary>
        private static ToolStripMenuItem MenuItem(string szMenu, string szItem)
        {
            object mainMenu = TestHost.Private<object>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "mainMenu");
            ToolStripMenuItem menu = TestHost.Private<ToolStripMenuItem>(mainMenu, szMenu);
            menu.ShowDropDown();
            menu.HideDropDown();
            return TestHost.Private<ToolStripMenuItem>(menu, szItem);
        }

        /// <summary>
        /// Items[szName] gives null when the strip has no item of that name, and the caller's
        /// PerformClick then throws.
        /// </summary>
        private static ToolStripItem ToolButton(string szName)
        {
            ToolStrip toolStrip = TestHost.Private<ToolStrip>(TestHost.Private<object>(TestHost.Ctrl, "toolPanelTop"), "funcToolStrip");
            return toolStrip.Items[szName];
        }

        /// <summary>
        /// Calls a private instance method by name. GetMethod returns null for an unknown name, so
        /// a renamed handler fails the test with a NullReferenceException.
        /// </summary>
        private static void Invoke(object target, string szMethod, params object[] args)
        {
            target.GetType().GetMethod(szMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Walks depth first, yielding each control before its children, over the whole subtree but
        /// not the control passed in.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Same walk for tool strip items, descending into every item that has a drop-down.
        /// </summary>
        private static IEnumerable<ToolStripItem> AllItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    foreach (ToolStripItem child in AllItems(dropDown.DropDownItems))
                        yield return child;
            }
        }

        /// <summary>
        /// Same walk for tree nodes, so a record node is found at any depth.
        /// </summary>
        private static IEnumerable<VirtualNode> Nodes(VirtualNodeCollection nodes)
        {
            foreach (VirtualNode node in nodes)
            {
                yield return node;
                foreach (VirtualNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }
    }
}
