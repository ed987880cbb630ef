/*
 * Runs a text editor window around the edx editor control, where every menu item, toolbar button
 * and context-menu entry ends in a handler that calls edx. On construction a set of language
 * descriptions is loaded from Librarian.xml beside the executable, or built from four defaults,
 * then given to edx; closing writes it back to the same file. FilePath holds the current file:
 * Open and SaveAs set it and re-detect the language, and Clear empties it so the next Save asks
 * for a name. The find dialog is created on demand, reads FindConfig.xml, and saves to it when
 * closed. Status panels show messages, insert mode and caret position.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using galroBex.SYRERIA;

namespace EDXPad
{
    /// <summary>
    /// Summary description for EDXPad.
    /// </summary>
    public class eDXPad : System.Windows.Forms.Form
    {
        /// <summary>
        /// Used as the caption of each message box this form shows.
        /// </summary>
        protected static string AppName = "eDXPad";

        /*
         * Toolbar
         */
        private ToolBarManager TBM;

        /*
         * Designer Components
         */
        private System.Windows.Forms.MainMenu mainMenu1;
        /// <summary>
        /// Its buttons reuse the menu's click handlers through TBM, set up in the constructor.
        /// </summary>
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem FileNew;
        private System.Windows.Forms.MenuItem FileOpen;
        private System.Windows.Forms.MenuItem FileSave;
        private System.Windows.Forms.MenuItem FileSaveAs;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem FilePrint;
        private System.Windows.Forms.MenuItem FileExit;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem EditCut;
        private System.Windows.Forms.MenuItem EditCopy;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem EditUndo;
        private System.Windows.Forms.MenuItem EditRedo;
        /// <summary>
        /// Holds the 16x16 toolbar icons, loaded from the form's resources; each button picks one
        /// by ImageIndex.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolBarButton FileNewButton;
        private System.Windows.Forms.ToolBarButton FileOpenButton;
        private System.Windows.Forms.ToolBarButton FileSaveButton;
        private System.Windows.Forms.ToolBarButton FilePrintButton;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton EditCopyButton;
        private System.Windows.Forms.ToolBarButton EditCutButton;
        private System.Windows.Forms.ToolBarButton EditPasteButton;
        private System.Windows.Forms.ToolBarButton EditUndoButton;
        private System.Windows.Forms.ToolBarButton EditRedoButton;
        /// <summary>
        /// Bordered container that holds edx and both scroll bars, so the editor fills the space
        /// between toolbar and status bar.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuItem EditPaste;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem EditFormatMakeLower;
        private System.Windows.Forms.MenuItem EditFormatMakeUpper;
        /// <summary>
        /// Three panels, left to right: StatusBarPanel1 for messages, statusBarPanel3 for INS/OVR,
        /// StatusBarPanel2 for line and column.
        /// </summary>
        private System.Windows.Forms.StatusBar StatusBar;
        private System.Windows.Forms.StatusBarPanel StatusBarPanel1;
        private System.Windows.Forms.StatusBarPanel StatusBarPanel2;
        /// <summary>
        /// Owned by panel1 but handed to edx as its VerticalScrollBar; the View menu shows or hides
        /// it.
        /// </summary>
        private System.Windows.Forms.VScrollBar vScrollBar1;
        /// <summary>
        /// Starts hidden; handed to edx as its HorizontalScrollBar and toggled from the View menu.
        /// </summary>
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.ToolBarButton _Separator;
        private System.Windows.Forms.MenuItem EditDelete;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem EditSelectAll;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem EditFind;
        private System.Windows.Forms.MenuItem EditFindReplace;
        private System.Windows.Forms.ToolBarButton EditFindButton;
        private System.Windows.Forms.ToolBarButton EditReplaceButton;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton BookmarkToggleButton;
        private System.Windows.Forms.ToolBarButton BookmarkNextButton;
        private System.Windows.Forms.ToolBarButton BookmarkPrevButton;
        private System.Windows.Forms.ToolBarButton BookmarkClearButton;
        private System.Windows.Forms.MenuItem EditFindNext;
        private System.Windows.Forms.ToolBarButton EditFindNextButton;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem BookmarkToggle;
        private System.Windows.Forms.MenuItem BookmarkNext;
        private System.Windows.Forms.MenuItem BookmarkPrev;
        private System.Windows.Forms.MenuItem BookmarkClear;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem ViewStatusBar;
        private System.Windows.Forms.MenuItem ViewToolBar;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem HelpAbout;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem EditGoto;
        private System.Windows.Forms.MenuItem ViewSelectionMargin;
        private System.Windows.Forms.MenuItem menuItem16;
        private System.Windows.Forms.MenuItem ViewVerticalScrollBar;
        private System.Windows.Forms.MenuItem ViewHorizontalScrollBar;
        /// <summary>
        /// The editor control every edit, file, search and bookmark action delegates to; it also
        /// raises the events that keep menus and status panels current.
        /// </summary>
        private galroBex.eDX.eDX edx;
        private System.Windows.Forms.StatusBarPanel statusBarPanel3;
        /// <summary>
        /// Attached to edx; it starts with only a separator and the Language item, and the Popup
        /// handler puts Copy, Cut and Paste copies in front of them.
        /// </summary>
        private System.Windows.Forms.ContextMenu contextMenu1;
        /// <summary>
        /// The placeholder child created for it gives the item a submenu, so it can open and raise
        /// Popup, which replaces the placeholder with one entry per language.
        /// </summary>
        private System.Windows.Forms.MenuItem LanguagesItem;
        private System.Windows.Forms.MenuItem menuItem17;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem HomePage;
        private System.Windows.Forms.MenuItem DevGuide;

        /*
         * Required designer variable.
         */
        private System.ComponentModel.Container components = null;

        /*
         * Current file and dialog state
         */
        private string FilePath = String.Empty;
        /// <summary>
        /// Pairs of label and pattern separated by '|'; after construction InitializeLibrarian
        /// replaces this default with the list the librarian builds, which both open and save
        /// dialogs use.
        /// </summary>
        private string FileDialogFilter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
        /// <summary>
        /// Null while no find dialog is open; InvokeFindDialog creates it and OnCloseFindDialog
        /// disposes it and resets it to null, so at most one exists.
        /// </summary>
        private galroBex.eDX.FindDialog FindDialog = null;

        /// <summary>
        /// Order matters here: InitializeComponent creates toolBar1 and the buttons TBM needs, and
        /// the librarian step needs edx and StatusBarPanel1 to exist.
        /// </summary>
        public eDXPad()
        {

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            /*
             * Initialize the toolbar manager
             */
            TBM = new ToolBarManager(toolBar1);

            // Toolbar buttons point at the same handlers as their menu items, so a button and its
            // menu entry behave identically.
            TBM.RegisterClickHandler(FileNewButton,new EventHandler(FileNew_Click),false);
            TBM.RegisterClickHandler(FileOpenButton,new EventHandler(FileOpen_Click),false);
            TBM.RegisterClickHandler(FileSaveButton,new EventHandler(FileSave_Click),false);
            // Print goes straight to edx.Print with no dialog of its own here.
            TBM.RegisterClickHandler(FilePrintButton,new EventHandler(FilePrint_Click),false);
            
            TBM.RegisterClickHandler(EditCutButton,new EventHandler(EditCut_Click),false);
            // Copy, Cut and Paste buttons are enabled and disabled together with their menu items
            // by UpdateUI.
            TBM.RegisterClickHandler(EditCopyButton,new EventHandler(EditCopy_Click),false);
            TBM.RegisterClickHandler(EditPasteButton,new EventHandler(EditPaste_Click),false);
        
            // Undo and Redo buttons reach edx.Undo and edx.Redo through the menu handlers.
            TBM.RegisterClickHandler(EditUndoButton,new EventHandler(EditUndo_Click),false);
            TBM.RegisterClickHandler(EditRedoButton,new EventHandler(EditRedo_Click),false);

            TBM.RegisterClickHandler(EditFindButton,new EventHandler(EditFind_Click),false);
            // Find Next takes the same path as F3: it repeats the last search or, with none set
            // up, opens the find dialog.
            TBM.RegisterClickHandler(EditFindNextButton,new EventHandler(EditFindNext_Click),false);
            // Replace button shares the Replace menu handler, which opens the find dialog in
            // replace mode.
            TBM.RegisterClickHandler(EditReplaceButton,new EventHandler(EditFindReplace_Click),false);

            // The four bookmark buttons each map to one edx bookmark call.
            TBM.RegisterClickHandler(BookmarkToggleButton,new EventHandler(BookmarkToggle_Click),false);
            TBM.RegisterClickHandler(BookmarkNextButton,new EventHandler(BookmarkNext_Click),false);
            TBM.RegisterClickHandler(BookmarkPrevButton,new EventHandler(BookmarkPrev_Click),false);
            TBM.RegisterClickHandler(BookmarkClearButton,new EventHandler(BookmarkClear_Click),false);
        
            // Called once, after every button has been registered.
            TBM.Update();

            // Runs last because a load failure writes its message into StatusBarPanel1 and the
            // result is assigned to edx.
            InitializeLibrarian();
        }

        /// <summary>
        /// Loads the language descriptions and gives them to edx. If deserializing throws, its
        /// message goes to the status bar; whether it throws or returns null, a librarian with C++,
        /// C#, Visual Basic and HTML descriptions is built instead. Afterward the open/save filter
        /// is rebuilt from the librarian's languages.
        /// </summary>
        void InitializeLibrarian()
        {
            // Starts null so both a thrown exception and a null result reach the default-building
            // branch below.
            galroBex.eDX.Librarian _librarian = null;
            try
            {
                /*
                * Initialize a new Librarian Object
                */
                _librarian = galroBex.eDX.Librarian.Deserialize( Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "Librarian.xml") );
            }
            catch(Exception e)
            {
                /*
                * If there is a filename the user deserves to know that we didn't
                * get a new Librarian object here
                */
                StatusBarPanel1.Text = e.Message;
            }
            
            // Reached when Librarian.xml is missing, unreadable or yields nothing; the four
            // languages are added in the order C++, C#, Visual Basic, HTML.
            if(_librarian == null)
            {

                /*
                * The new Librarian char/string descriptions
                */
                galroBex.eDX.LanguageDescription LD = null;

                /********************************
                 * C++ Descriptions
                 ********************************/
                _librarian = new galroBex.eDX.Librarian();

                // Each language gets a fresh description object; LD is only reused as the
                // variable, so earlier descriptions already added are not touched.
                LD = new galroBex.eDX.LanguageDescription();

                // The Name is what the Language context submenu shows and what
                // OnSCLanguageItemClick matches against.
                LD.Name = "C++";
                LD.CommentID = "//";
                LD.StartBlockCommentID = "/*";
                LD.EndBlockCommentID = "*/";
                LD.Delimiters = "~!@$%^&*()-+=|\\/{}[]:;”’ <> ,.?\t";
                // Keywords for C++ are matched with case sensitivity set on.
                LD.CaseSensitive = true;

                // Extensions are listed without a leading dot.
                LD.PrimaryFileExtensions.AddRange( new string[] {
                                                                             "cpp",
                                                                             "hpp",
                                                                             "h",
                                                                         });


                // Preprocessor directives such as "#include" are listed as whole entries including
                // the '#'.
                LD.Keywords.AddRange( new string[] {	
                                                                   "switch","break","extern","template","case",
                                                                   "catch","this","float","throw","char",
                                                                   "for","new","try","class","friend",
                                                                   "operator","const","goto","private","typedef",
                                                                   "continue","if","protected","union","inline",
                                                                   "public","unsigned","default","register","virtual",
                                                                   "delete","int","return","void","short",
                                                                   "volatile","signed","wmain","do","sizeof",
                                                                   "while","double","static","xalloc","else",
                                                                   "auto","enum","long","#define","#error",
                                                                   "#include","#elif","#if","#line","#else",
                                                                   "#ifdef","#pragma","#endif","#ifndef","#undef",
                                                                   "__asm","__leave","__stdcall","__based","__except",
                                                                   "__try","__multiple_inheritance","__fastcall","__single_inheritance","__finally",
                                                                   "__virtual_inheritance","__cdecl","__declspec","__inline","__int8",
                                                                   "__int16","__int32","__int64","__unaligned","__syscall",
                                                                   "_bstr_t","_variant_t","#import",
                                                               } );


                // Called once all fields and keywords are set and before the description joins the
                // librarian; each of the four blocks keeps this order.
                LD.ParsingSetup();

                // The librarian's Languages order is the order of the Language submenu built in
                // LanguagesItem_Popup.
                _librarian.Languages.Add(LD);


                /********************************
                 * C# Descriptions
                 ********************************/
                LD = new galroBex.eDX.LanguageDescription();
                // Same comment markers as C++; only the extensions and keyword list differ.
                LD.Name = "C#";
                LD.CommentID = "//";
                LD.StartBlockCommentID = "/*";
                LD.EndBlockCommentID = "*/";
                LD.Delimiters = "~!@$%^&*()-+=|\\/{}[]:;”’ <> ,.?\t";
                LD.CaseSensitive = true;

                // Only one primary extension; C# has no secondary list.
                LD.PrimaryFileExtensions.AddRange( new string[] {
                                                                             "cs",
                                                                         });


                // Keywords are plain words here; C# gets no '#' entries.
                LD.Keywords.AddRange( new string[] {	
                                                                   "abstract", "event", "new", "struct",		   
                                                                   "as", "explicit", "null", "switch",				
                                                                   "base", "extern", "object", "this",				
                                                                   "bool", "false", "operator", "throw",		   
                                                                   "break", "finally", "out", "true",				
                                                                   "byte", "fixed", "override", "try",				
                                                                   "case", "float", "params", "typeof",	           
                                                                   "catch", "for", "private", "uint",				
                                                                   "char", "foreach", "protected", "ulong",	   
                                                                   "checked", "goto", "public", "unchecked",	   		   
                                                                   "class", "if", "readonly", "unsafe",			   
                                                                   "const", "implicit", "ref", "ushort",	           
                                                                    "continue", "in", "return", "using",			   
                                                                    "decimal", "int", "sbyte", "virtual",			   
                                                                    "default", "interface", "sealed", "volatile",	   
                                                                    "delegate", "internal", "short", "void",			   
                                                                    "do", "is", "sizeof", "while",					   
                                                                    "double", "lock", "stackalloc",					   
                                                                    "else", "long", "static",						   
                                                                    "enum", "namespace", "string",
                                                               } );


                // Same order as the other blocks: configure first, then ParsingSetup, then add.
                LD.ParsingSetup();

                _librarian.Languages.Add(LD);

                /********************************
                 * Visual Basic Descriptions
                 ********************************/
                LD = new galroBex.eDX.LanguageDescription();
                LD.Name = "Visual Basic";
                // Visual Basic has a single-quote line comment and no block comment, so both block
                // markers are set to empty strings.
                LD.CommentID = "'";
                LD.StartBlockCommentID = "";
                LD.EndBlockCommentID = "";
                // Unlike the C-style sets, this set includes the single quote and the double
                // quote.
                LD.Delimiters = "~!@%^&*()-+=|\\/{}[]:;'<> ,\t.?\"";
                LD.CaseSensitive = true;

                LD.PrimaryFileExtensions.AddRange( new string[] {
                                                                             "vb",
                                                                             "frm",
                                                                         });

                // Visual Basic and HTML are the only descriptions given secondary extensions.
                LD.SecondaryFileExtensions.AddRange( new string[] {
                                                                               "bas",
                                                                               "vbs",
                                                                           });

                // Keywords are written in their mixed-case forms.
                LD.Keywords.AddRange( new string[] {
                                                                   "AddHandler","AddressOf","Alias","And","AndAlso",
                                                                   "Ansi","As","Assembly","Auto","Boolean",
                                                                   "ByRef","Byte","ByVal","Call","Case",
                                                                   "Catch","CBool","CByte","CChar","CDate",
                                                                   "CDec","CDbl","Char","CInt","Class",
                                                                   "CLng","CObj","Const","CShort","CSng",
                                                                   "CStr","CType","Date","Decimal","Declare",
                                                                   "Default","Delegate","Dim","DirectCast","Do",
                                                                   "Double","Each","Else","ElseIf","End",
                                                                   "Enum","Erase","Error","Event","Exit",
                                                                   "#ExternalSource","False","Finally","For","Friend",
                                                                   "Function","Get","GetType","GoTo","Handles",
                                                                   "If","Implements","Imports","In","Inherits",
                                                                   "Integer","Interface","Is","Let","Lib",
                                                                   "Like","Long","Loop","Me","Mod",
                                                                   "Module","MustInherit","MustOverride","MyBase","MyClass",
                                                                   "Namespace","New","Next","Not","Nothing",
                                                                   "NotInheritable","NotOverridable","Object","On","Option",
                                                                   "Optional","Or","OrElse","Overloads","Overridable",
                                                                   "Overrides","ParamArray","Preserve","Private","Property",
                                                                   "Protected","Public","RaiseEvent","ReadOnly","ReDim",
                                                                   "#Region","REM","RemoveHandler","Resume","Return",
                                                                   "Select","Set","Shadows","Shared","Short",
                                                                   "Single","Static","Step","Stop","String",
                                                                   "Structure","Sub","SyncLock","Then","Throw",
                                                                   "To","True","Try","TypeOf","Unicode",
                                                                   "Until","Variant","When","While","With",
                                                                   "WithEvents","WriteOnly","Xor","#Const","#ExternalSource",
                                                                   "#If","#Else","#Region",
                                                               } );

                // Called after the keyword list is complete, like the other blocks.
                LD.ParsingSetup();

                _librarian.Languages.Add(LD);

                /********************************
                 * HTML Descriptions
                 ********************************/
                LD = new galroBex.eDX.LanguageDescription();
                LD.Name = "HTML";
                // HTML has no line comment, so CommentID is empty and only the block markers are
                // used.
                LD.CommentID = "";
                LD.StartBlockCommentID = "<!--";
                LD.EndBlockCommentID = "-->";
                LD.Delimiters = "~!@$%^&*()+=|\\{}[];\"'<> ,\t.?";
                // HTML is the only description here with case sensitivity off.
                LD.CaseSensitive= false;
                // MarkupRules is set only on the HTML description.
                LD.MarkupRules = true;

                LD.PrimaryFileExtensions.AddRange( new string[] {
                                                                             "htm",
                                                                             "html"
                                                                         });

                // Server page extensions are listed as secondary, after htm and html.
                LD.SecondaryFileExtensions.AddRange( new string[] {
                                                                               "asp",
                                                                               "aspx",
                                                                               "asmx",
                                                                               "ascx"
                                                                           });

                // Most tags appear both open-ended ("<b") and closed ("<b>"), plus the closing
                // form ("</b>").
                LD.Keywords.AddRange(new string[] {"<a","</a>","<abbr>","<abbr","</abbr>","<acronym>","<acronym","</acronym>","<address>","<address","</address>",
                                                               "<applet","</applet>","<area","</area>","<b>","<b","</b>","<base","<basefont","<bdo>",
                                                               "<bdo","</bdo>","<big>","<big","</big>","<blockquote>","<blockquote","</blockquote>","<body>","<body",
                                                               "</body>","<br>","<button>","<button","</button>","<caption>","<caption","</caption>","<center>","<center",
                                                               "</center>","<cite>","<cite","</cite>","<code>","<code","</code>","<col","<col>","<colgroup","<colgroup>",
                                                               "</colgroup>","<dd>","<dd","</dd>","<dfn>","<dfn","</dfn>","<dir>","<dir","</dir>","<div>",
                                                               "<div","</div>","<dl>","<dl","</dl>","<dt>","<dt","</dt>","<em>","<em","</em>",
                                                               "<fieldset>","<fieldset","</fieldset>","<font","</font>","<form>","<form","</form>","<frame","<frameset","</frameset>",
                                                               "<h1>","<h1","</h1>","<h2>","<h2","</h2>","<h3>","<h3","</h3>","<h4>","<h4",
                                                               "</h4>","<h5>","<h5","</h5>","<h6>","<h6","</h6>","<head>","<head","</head>","<hr>",
                                                               "<hr","<html>","<html","</html>","<i>","<i","</i>","<iframe>","</iframe>","<ilayer>",
                                                               "</ilayer>","<img","<input>","<input","<isindex>","<isindex","<kbd>","<kbd","</kbd>","<label>",
                                                               "<label","</label>","<legend>","<legend","</legend>","<li>","<li","</li>","<link","<map","</map>",
                                                               "<menu>","<menu","</menu>","<meta","<noframes>","<noframes","</noframes>","<noscript>","<noscript","</noscript>",
                                                               "<object>","<object","</object>","<ol>","<ol","</ol>","<optgroup>","<optgroup","</optgroup>","<option>",
                                                               "<option","</option>","<p","<p>","</p>","<param","<pre>","<pre","</pre>","<q>",
                                                               "<q","</q>","<s>","<s","</s>","<samp>","<samp","</samp>","<script","<script>",
                                                               "</script>","<select","<select>","</select>","<small>","<small","</small>","<span>","<span","</span>",
                                                               "<strike>","<strike","</strike>","<strong>","<strong","</strong>","<style>","<style","</style>","<sub>",
                                                               "<sub","</sub>","<sup>","<sup","</sup>","<table>","<table","</table>","<tbody>","<tbody",
                                                               "</tbody>","<td","<td>","</td>","<text>","<textarea","<textarea>","</textarea>","<tfoot>","<tfoot",
                                                               "</tfoot>","<th","<th>","</th>","<thead>","<thead","</thead>","<title>","</title>","<tr>",
                                                               "<tr","</tr>","<tt>","<tt","</tt>","<u>","<u","</u>","<ul>","<ul",
                                                               "</ul>","<var>","<var","</var>"});

                // Called after the long tag list is in place, as in the other blocks.
                LD.ParsingSetup();

                // Last default; after this branch the librarian, loaded or built, goes to edx.
                _librarian.Languages.Add(LD);
            }

            /*
            * Finally assign the new librarian
            */
            edx.Librarian = _librarian;

            /**
            * Rebuild our the dialog filter for the open/save dialogs
            */
               FileDialogFilter = edx.Librarian.GetFileDialogFilter("Files");
        }

        /// <summary>
        /// Called from EDXPad_Closing. Any exception from writing is discarded, so a failed write
        /// never blocks closing the window.
        /// </summary>
        void SerializeLibrarian()
        {
            try
            {
                // Skips writing when edx has no librarian assigned.
                if(edx.Librarian != null)
                {
                    // Writes to the same file InitializeLibrarian reads, so edits to the
                    // descriptions survive restarts.
                    edx.Librarian.Serialize( Path.Combine(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        "Librarian.xml") );
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Syncs each Edit menu item and its toolbar button in one chained assignment so the two
        /// never disagree. Runs on load and whenever text, undo status or selection changes; the
        /// context menu's copies take their Enabled state from these items.
        /// </summary>
        void UpdateUI()
        {
            // Undo is enabled only while the undo history holds at least one entry; Redo follows
            // the same rule.
            EditUndo.Enabled = EditUndoButton.Enabled = edx.UndoHistorySize != 0;
            EditRedo.Enabled = EditRedoButton.Enabled = edx.RedoHistorySize != 0;
            
            // Copy, Cut and Paste follow edx's own capability flags rather than anything computed
            // here.
            EditCopy.Enabled = EditCopyButton.Enabled = edx.CanCopy;
            EditCut.Enabled = EditCutButton.Enabled = edx.CanCut;
            EditPaste.Enabled = EditPasteButton.Enabled = edx.CanPaste;

            // Both case commands need a selection, since they only rewrite the selected text.
            EditFormatMakeLower.Enabled = EditFormatMakeUpper.Enabled = edx.HasSelection;
        }

        /// <summary>
        /// Converts edx's zero-based caret position to one-based text for the position panel.
        /// </summary>
        void UpdateCursorLocation()
        {
            Point p = edx.TextCursor;
            // For example a caret at X=4, Y=0 is shown as "Ln 1  Col 5".
            StatusBarPanel2.Text = "Ln " + (p.Y + 1) + "  Col " + (p.X + 1);
        }

        /// <summary>
        /// Callback for edx.EditSelection: it gets the selected text by reference and replaces it
        /// with the upper-case form, using current-culture rules.
        /// </summary>
        bool MakeUpperCaseString(ref string str )
        {		
            str = str.ToUpper();
            return true;
        }

        /// <summary>
        /// Lower-case counterpart of MakeUpperCaseString, also using current-culture rules.
        /// </summary>
        bool MakeLowerCaseString(ref string str )
        {
            str = str.ToLower();
            return true;
        }

        /// <summary>
        /// Lets the librarian choose a language from the current file path; called after Open and
        /// SaveAs, the two places FilePath changes to a new file.
        /// </summary>
        void UpdateSCLanguage()
        {
            // After Clear, FilePath is empty but this is not called, so the previous language
            // stays selected.
            edx.Librarian.CurrentLanguage = edx.Librarian.Detect(FilePath);
        }

        /// <summary>
        /// Empties the editor and forgets the path, so the next Save goes through SaveAs.
        /// </summary>
        void Clear()
        {
            edx.Clear();
            FilePath = String.Empty;
        }

        /// <summary>
        /// Clears the document, asking first when edx reports unsaved changes.
        /// </summary>
        void New()
        {
            if (edx.Modified) {
                // The prompt names the file without its folder, or "Untitled" when there is no
                // path yet.
                switch(MessageBox.Show("The text in the file \"" + (this.FilePath.Length > 0 ? Path.GetFileName(this.FilePath) : "Untitled") + "\" has changed.\n\nDo you want to save the changes?",
                    AppName,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Exclamation))
                {
                    // Clears only if Save returns true; a failed or cancelled save keeps the text.
                    case DialogResult.Yes:
                        if(Save()) this.Clear();
                        break;
                    // No discards the changes; Cancel or a dismissed prompt matches no case and
                    // leaves everything as it was.
                    case DialogResult.No:
                        this.Clear();
                        break;
                }
            }
            else this.Clear();
        }

        /// <summary>
        /// Reads the file into edx and makes it the current file. Only IOException and
        /// OutOfMemoryException are caught and shown; any other exception propagates to the caller.
        /// </summary>
        void Open(string FileName)
        {
            try
            {
                // Read runs first, so if it throws, FilePath, the title and the language keep
                // their earlier values.
                this.edx.Read(FileName);
                FilePath = FileName;
                // Title is set to the full path, not just the file name.
                edx.Title = FilePath;
                
                /*
                * Update Syntax Coloring
                */
                UpdateSCLanguage();
            }
            catch ( IOException msg ) {
                // The exception's message is shown as is, with AppName as caption.
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            }
            catch ( OutOfMemoryException msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            }
        }

        /// <summary>
        /// Returns true only after edx has written the file. With no current path it defers to
        /// SaveAs; on a caught IO or memory error it shows the message and returns false, which New
        /// and OnClosing use to keep the text.
        /// </summary>
        bool Save()
        {	
            // An empty path means the text has never been saved or was cleared.
            if ( FilePath.Length == 0 )
                return SaveAs();

            try
            {
                this.edx.Write(FilePath);
                // The language is not re-detected here because the path has not changed.
                edx.Title = FilePath;
                return true;
            }
            catch ( IOException msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            }
            catch ( OutOfMemoryException msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            }
            return false;
        }

        /// <summary>
        /// Asks for a file name and writes there. Returns false when the dialog is cancelled or a
        /// caught error occurs, and true once the write succeeds.
        /// </summary>
        bool SaveAs()
        {
            try
            {
                // A new dialog is created for each call, so no dialog state carries over between
                // saves.
                FileDialog dlg = new SaveFileDialog();

                dlg.Title = "Save file";
                dlg.Filter = FileDialogFilter;
                // Suggests the current file name without its folder, or "Untitled".
                dlg.FileName = (this.FilePath.Length > 0 ? Path.GetFileName(this.FilePath) : "Untitled");
                // With AddExtension on, the dialog appends the selected filter's extension when
                // the typed name has none.
                dlg.AddExtension=true;
                if( dlg.ShowDialog() == DialogResult.OK)
                {
                    // Writes before updating FilePath, so a failed write leaves the previous path
                    // current.
                    this.edx.Write(dlg.FileName);
                    FilePath = dlg.FileName; 
                    // A new name may carry a different extension, so the language is detected
                    // again.
                    UpdateSCLanguage();
                    return true;
                }
            }
            catch ( IOException msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            }
            catch ( OutOfMemoryException msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            }
            return false;   
        }

        /// <summary>
        ///  Shows the find/replace dialog and loads its settings from the settings file.
        /// </summary>
        /// <param name="ReplaceMode"></param>
        public void InvokeFindDialog(bool ReplaceMode)
        {
            // A non-null field means a dialog is already open.
            if(FindDialog == null)
            {
                Stream stream = null;

                try
                {
                    // FileMode.Open throws when the file is missing, as on a first run; the catch
                    // leaves stream null so the dialog starts with its own defaults.
                    stream = new FileStream(Path.Combine(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        "FindConfig.xml"),FileMode.Open,FileAccess.Read);
                }
                catch(Exception)
                {
                }

                // ReplaceMode is only used here, at creation.
                FindDialog = new galroBex.eDX.FindDialog(ReplaceMode);
                // As an owned form it stays above the main window and is minimised with it.
                FindDialog.Owner = this;
                // Hooked before Show so every close saves the settings and frees the field for the
                // next dialog.
                FindDialog.Closed += new EventHandler(OnCloseFindDialog);
                // Searches and replacements run against edx, which raises SearchComplete and
                // ReplaceComplete for the status text.
                FindDialog.TargetControl = edx;

                // Settings are read only if the file could be opened.
                if ( stream != null )
                {
                    try
                    {
                        // A settings file that fails to read is ignored, leaving the dialog's
                        // defaults.
                        FindDialog.ReadSettings(stream);
                    }
                    catch(Exception)
                    {
                    }
                    finally
                    {
                        // Closed in finally so the file handle is released whether or not
                        // ReadSettings throws.
                        stream.Close();
                    }
                }

                // Show rather than ShowDialog keeps the main window usable while the dialog is
                // open.
                FindDialog.Show();
            }
        }

        /// <summary>
        /// components owns imageList1, which was created with it; disposing components releases it.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(eDXPad));
            this.edx = new galroBex.eDX.eDX();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.LanguagesItem = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.FileNew = new System.Windows.Forms.MenuItem();
            this.FileOpen = new System.Windows.Forms.MenuItem();
            this.FileSave = new System.Windows.Forms.MenuItem();
            this.FileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.FilePrint = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.FileExit = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.EditUndo = new System.Windows.Forms.MenuItem();
            this.EditRedo = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.EditCut = new System.Windows.Forms.MenuItem();
            this.EditCopy = new System.Windows.Forms.MenuItem();
            this.EditPaste = new System.Windows.Forms.MenuItem();
            this.EditDelete = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.EditFind = new System.Windows.Forms.MenuItem();
            this.EditFindReplace = new System.Windows.Forms.MenuItem();
            this.EditFindNext = new System.Windows.Forms.MenuItem();
            this.EditGoto = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.EditSelectAll = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.EditFormatMakeLower = new System.Windows.Forms.MenuItem();
            this.EditFormatMakeUpper = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.BookmarkToggle = new System.Windows.Forms.MenuItem();
            this.BookmarkNext = new System.Windows.Forms.MenuItem();
            this.BookmarkPrev = new System.Windows.Forms.MenuItem();
            this.BookmarkClear = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.ViewSelectionMargin = new System.Windows.Forms.MenuItem();
            this.ViewVerticalScrollBar = new System.Windows.Forms.MenuItem();
            this.ViewHorizontalScrollBar = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.ViewStatusBar = new System.Windows.Forms.MenuItem();
            this.ViewToolBar = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.DevGuide = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.HomePage = new System.Windows.Forms.MenuItem();
            this.HelpAbout = new System.Windows.Forms.MenuItem();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.FileNewButton = new System.Windows.Forms.ToolBarButton();
            this.FileOpenButton = new System.Windows.Forms.ToolBarButton();
            this.FileSaveButton = new System.Windows.Forms.ToolBarButton();
            this.FilePrintButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.EditCopyButton = new System.Windows.Forms.ToolBarButton();
            this.EditCutButton = new System.Windows.Forms.ToolBarButton();
            this.EditPasteButton = new System.Windows.Forms.ToolBarButton();
            this._Separator = new System.Windows.Forms.ToolBarButton();
            this.EditUndoButton = new System.Windows.Forms.ToolBarButton();
            this.EditRedoButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.EditFindButton = new System.Windows.Forms.ToolBarButton();
            this.EditFindNextButton = new System.Windows.Forms.ToolBarButton();
            this.EditReplaceButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.BookmarkToggleButton = new System.Windows.Forms.ToolBarButton();
            this.BookmarkNextButton = new System.Windows.Forms.ToolBarButton();
            this.BookmarkPrevButton = new System.Windows.Forms.ToolBarButton();
            this.BookmarkClearButton = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.StatusBar = new System.Windows.Forms.StatusBar();
            this.StatusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
            this.StatusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.StatusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.StatusBarPanel2)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // edx
            // 
            this.edx.AllowDrop = true;
            this.edx.BackColor = System.Drawing.SystemColors.Window;
            this.edx.BlockCommentBackColor = System.Drawing.Color.White;
            this.edx.BlockCommentForeColor = System.Drawing.Color.Green;
            this.edx.BookmarkBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.edx.BookmarkForeColor = System.Drawing.Color.DarkBlue;
            this.edx.CommentBackColor = System.Drawing.Color.White;
            this.edx.CommentForeColor = System.Drawing.Color.Green;
            this.edx.ContextMenu = this.contextMenu1;
            this.edx.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.edx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edx.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.edx.ForeColor = System.Drawing.Color.Black;
            this.edx.HorizontalScrollBar = this.hScrollBar1;
            this.edx.InsertMode = true;
            this.edx.KeepTabs = true;
            this.edx.KeywordBackColor = System.Drawing.Color.White;
            this.edx.KeywordForeColor = System.Drawing.Color.Blue;
            this.edx.Name = "edx";
            this.edx.NumberBackColor = System.Drawing.Color.White;
            this.edx.NumberForeColor = System.Drawing.Color.Red;
            this.edx.ReadOnly = false;
            this.edx.SelectionMarginEnabled = true;
            this.edx.Size = new System.Drawing.Size(748, 550);
            this.edx.StringBackColor = System.Drawing.Color.White;
            this.edx.StringForeColor = System.Drawing.Color.CornflowerBlue;
            this.edx.TabIndex = 0;
            this.edx.TabSize = 4;
            this.edx.TextSelectionBackColor = System.Drawing.Color.FromArgb(((System.Byte)(178)), ((System.Byte)(181)), ((System.Byte)(192)));
            this.edx.TextSelectionForeColor = System.Drawing.Color.Black;
            this.edx.VerticalScrollBar = this.vScrollBar1;
            this.edx.ReplaceComplete += new galroBex.eDX.ReplaceCompleteEventHandler(this.edx_ReplaceComplete);
            this.edx.TextCursorChanged += new System.EventHandler(this.edx_TextCursorChanged);
            this.edx.InsertModeChanged += new System.EventHandler(this.edx_InsertModeChanged);
            this.edx.UndoStatusChanged += new System.EventHandler(this.edx_UndoStatusChanged);
            this.edx.TextChanged += new System.EventHandler(this.edx_TextChanged);
            this.edx.TextSelectionChanged += new System.EventHandler(this.edx_TextSelectionChanged);
            this.edx.SearchComplete += new galroBex.eDX.SearchCompleteEventHandler(this.edx_SearchComplete);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.menuItem17,
                                                                                         this.LanguagesItem});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 0;
            this.menuItem17.Text = "-";
            // 
            // LanguagesItem
            // 
            this.LanguagesItem.Index = 1;
            this.LanguagesItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                          this.menuItem14});
            this.LanguagesItem.Text = "Language";
            this.LanguagesItem.Popup += new System.EventHandler(this.LanguagesItem_Popup);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 0;
            this.menuItem14.Text = "Dummy";
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.LargeChange = 748;
            this.hScrollBar1.Location = new System.Drawing.Point(0, 533);
            this.hScrollBar1.Maximum = 38912;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(731, 17);
            this.hScrollBar1.TabIndex = 2;
            this.hScrollBar1.Visible = false;
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.LargeChange = 2;
            this.vScrollBar1.Location = new System.Drawing.Point(731, 0);
            this.vScrollBar1.Maximum = 1;
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(17, 550);
            this.vScrollBar1.TabIndex = 1;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.menuItem1,
                                                                                      this.menuItem2,
                                                                                      this.menuItem12,
                                                                                      this.menuItem13});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.FileNew,
                                                                                      this.FileOpen,
                                                                                      this.FileSave,
                                                                                      this.FileSaveAs,
                                                                                      this.menuItem6,
                                                                                      this.FilePrint,
                                                                                      this.menuItem8,
                                                                                      this.FileExit});
            this.menuItem1.Text = "File";
            // 
            // FileNew
            // 
            this.FileNew.Index = 0;
            this.FileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.FileNew.Text = "New";
            this.FileNew.Click += new System.EventHandler(this.FileNew_Click);
            // 
            // FileOpen
            // 
            this.FileOpen.Index = 1;
            this.FileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.FileOpen.Text = "Open";
            this.FileOpen.Click += new System.EventHandler(this.FileOpen_Click);
            // 
            // FileSave
            // 
            this.FileSave.Index = 2;
            this.FileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.FileSave.Text = "Save";
            this.FileSave.Click += new System.EventHandler(this.FileSave_Click);
            // 
            // FileSaveAs
            // 
            this.FileSaveAs.Index = 3;
            this.FileSaveAs.Text = "Save as ...";
            this.FileSaveAs.Click += new System.EventHandler(this.FileSaveAs_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 4;
            this.menuItem6.Text = "-";
            // 
            // FilePrint
            // 
            this.FilePrint.Index = 5;
            this.FilePrint.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
            this.FilePrint.Text = "Print";
            this.FilePrint.Click += new System.EventHandler(this.FilePrint_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 6;
            this.menuItem8.Text = "-";
            // 
            // FileExit
            // 
            this.FileExit.Index = 7;
            this.FileExit.Text = "Exit";
            this.FileExit.Click += new System.EventHandler(this.FileExit_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.EditUndo,
                                                                                      this.EditRedo,
                                                                                      this.menuItem7,
                                                                                      this.EditCut,
                                                                                      this.EditCopy,
                                                                                      this.EditPaste,
                                                                                      this.EditDelete,
                                                                                      this.menuItem9,
                                                                                      this.menuItem10,
                                                                                      this.EditGoto,
                                                                                      this.menuItem5,
                                                                                      this.EditSelectAll,
                                                                                      this.menuItem3,
                                                                                      this.menuItem4,
                                                                                      this.menuItem11});
            this.menuItem2.Text = "Edit";
            // 
            // EditUndo
            // 
            this.EditUndo.Index = 0;
            this.EditUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
            this.EditUndo.Text = "Undo";
            this.EditUndo.Click += new System.EventHandler(this.EditUndo_Click);
            // 
            // EditRedo
            // 
            this.EditRedo.Index = 1;
            this.EditRedo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
            this.EditRedo.Text = "Redo";
            this.EditRedo.Click += new System.EventHandler(this.EditRedo_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 2;
            this.menuItem7.Text = "-";
            // 
            // EditCut
            // 
            this.EditCut.Index = 3;
            this.EditCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.EditCut.Text = "Cut";
            this.EditCut.Click += new System.EventHandler(this.EditCut_Click);
            // 
            // EditCopy
            // 
            this.EditCopy.Index = 4;
            this.EditCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.EditCopy.Text = "Copy";
            this.EditCopy.Click += new System.EventHandler(this.EditCopy_Click);
            // 
            // EditPaste
            // 
            this.EditPaste.Index = 5;
            this.EditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.EditPaste.Text = "Paste";
            this.EditPaste.Click += new System.EventHandler(this.EditPaste_Click);
            // 
            // EditDelete
            // 
            this.EditDelete.Index = 6;
            this.EditDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.EditDelete.Text = "Delete";
            this.EditDelete.Click += new System.EventHandler(this.EditDelete_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 7;
            this.menuItem9.Text = "-";
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 8;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.EditFind,
                                                                                       this.EditFindReplace,
                                                                                       this.EditFindNext});
            this.menuItem10.Text = "Find and Replace";
            // 
            // EditFind
            // 
            this.EditFind.Index = 0;
            this.EditFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.EditFind.Text = "Find";
            this.EditFind.Click += new System.EventHandler(this.EditFind_Click);
            // 
            // EditFindReplace
            // 
            this.EditFindReplace.Index = 1;
            this.EditFindReplace.Shortcut = System.Windows.Forms.Shortcut.CtrlH;
            this.EditFindReplace.Text = "Replace";
            this.EditFindReplace.Click += new System.EventHandler(this.EditFindReplace_Click);
            // 
            // EditFindNext
            // 
            this.EditFindNext.Index = 2;
            this.EditFindNext.Shortcut = System.Windows.Forms.Shortcut.F3;
            this.EditFindNext.Text = "Find Next";
            this.EditFindNext.Click += new System.EventHandler(this.EditFindNext_Click);
            // 
            // EditGoto
            // 
            this.EditGoto.Index = 9;
            this.EditGoto.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
            this.EditGoto.Text = "Go To ...";
            this.EditGoto.Click += new System.EventHandler(this.EditGoto_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 10;
            this.menuItem5.Text = "-";
            // 
            // EditSelectAll
            // 
            this.EditSelectAll.Index = 11;
            this.EditSelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.EditSelectAll.Text = "Select All";
            this.EditSelectAll.Click += new System.EventHandler(this.EditSelectAll_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 12;
            this.menuItem3.Text = "-";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 13;
            this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.EditFormatMakeLower,
                                                                                      this.EditFormatMakeUpper});
            this.menuItem4.Text = "Format";
            // 
            // EditFormatMakeLower
            // 
            this.EditFormatMakeLower.Index = 0;
            this.EditFormatMakeLower.Shortcut = System.Windows.Forms.Shortcut.CtrlU;
            this.EditFormatMakeLower.Text = "Make Lowercase";
            this.EditFormatMakeLower.Click += new System.EventHandler(this.EditFormatMakeLower_Click);
            // 
            // EditFormatMakeUpper
            // 
            this.EditFormatMakeUpper.Index = 1;
            this.EditFormatMakeUpper.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftU;
            this.EditFormatMakeUpper.Text = "Make Uppercase";
            this.EditFormatMakeUpper.Click += new System.EventHandler(this.EditFormatMakeUpper_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 14;
            this.menuItem11.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.BookmarkToggle,
                                                                                       this.BookmarkNext,
                                                                                       this.BookmarkPrev,
                                                                                       this.BookmarkClear});
            this.menuItem11.Text = "Bookmarks";
            // 
            // BookmarkToggle
            // 
            this.BookmarkToggle.Index = 0;
            this.BookmarkToggle.Shortcut = System.Windows.Forms.Shortcut.CtrlF2;
            this.BookmarkToggle.Text = "Toggle";
            this.BookmarkToggle.Click += new System.EventHandler(this.BookmarkToggle_Click);
            // 
            // BookmarkNext
            // 
            this.BookmarkNext.Index = 1;
            this.BookmarkNext.Shortcut = System.Windows.Forms.Shortcut.F2;
            this.BookmarkNext.Text = "Next";
            this.BookmarkNext.Click += new System.EventHandler(this.BookmarkNext_Click);
            // 
            // BookmarkPrev
            // 
            this.BookmarkPrev.Index = 2;
            this.BookmarkPrev.Shortcut = System.Windows.Forms.Shortcut.ShiftF2;
            this.BookmarkPrev.Text = "Previous";
            this.BookmarkPrev.Click += new System.EventHandler(this.BookmarkPrev_Click);
            // 
            // BookmarkClear
            // 
            this.BookmarkClear.Index = 3;
            this.BookmarkClear.Text = "Clear";
            this.BookmarkClear.Click += new System.EventHandler(this.BookmarkClear_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 2;
            this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.ViewSelectionMargin,
                                                                                       this.ViewVerticalScrollBar,
                                                                                       this.ViewHorizontalScrollBar,
                                                                                       this.menuItem16,
                                                                                       this.ViewStatusBar,
                                                                                       this.ViewToolBar});
            this.menuItem12.Text = "View";
            // 
            // ViewSelectionMargin
            // 
            this.ViewSelectionMargin.Index = 0;
            this.ViewSelectionMargin.Text = "Selection Margin";
            this.ViewSelectionMargin.Click += new System.EventHandler(this.ViewSelectionMargin_Click);
            // 
            // ViewVerticalScrollBar
            // 
            this.ViewVerticalScrollBar.Index = 1;
            this.ViewVerticalScrollBar.Text = "Vertical ScrollBar";
            this.ViewVerticalScrollBar.Click += new System.EventHandler(this.ViewVerticalScrollBar_Click);
            // 
            // ViewHorizontalScrollBar
            // 
            this.ViewHorizontalScrollBar.Index = 2;
            this.ViewHorizontalScrollBar.Text = "Horizontal ScrollBar";
            this.ViewHorizontalScrollBar.Click += new System.EventHandler(this.ViewHorizontalScrollBar_Click);
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 3;
            this.menuItem16.Text = "-";
            // 
            // ViewStatusBar
            // 
            this.ViewStatusBar.Index = 4;
            this.ViewStatusBar.Text = "Status Bar";
            this.ViewStatusBar.Click += new System.EventHandler(this.ViewStatusBar_Click);
            // 
            // ViewToolBar
            // 
            this.ViewToolBar.Index = 5;
            this.ViewToolBar.Text = "Tool Bar";
            this.ViewToolBar.Click += new System.EventHandler(this.ViewToolBar_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 3;
            this.menuItem13.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.DevGuide,
                                                                                       this.menuItem15,
                                                                                       this.HomePage,
                                                                                       this.HelpAbout});
            this.menuItem13.Text = "Help";
            // 
            // DevGuide
            // 
            this.DevGuide.Index = 0;
            this.DevGuide.Text = "View EdX Developer\'s Guide";
            this.DevGuide.Click += new System.EventHandler(this.DevGuide_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 1;
            this.menuItem15.Text = "-";
            // 
            // HomePage
            // 
            this.HomePage.Index = 2;
            this.HomePage.Text = "Visit the Product Page";
            this.HomePage.Click += new System.EventHandler(this.HomePage_Click);
            // 
            // HelpAbout
            // 
            this.HelpAbout.Index = 3;
            this.HelpAbout.Text = "About";
            this.HelpAbout.Click += new System.EventHandler(this.HelpAbout_Click);
            // 
            // toolBar1
            // 
            this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                        this.FileNewButton,
                                                                                        this.FileOpenButton,
                                                                                        this.FileSaveButton,
                                                                                        this.FilePrintButton,
                                                                                        this.toolBarButton1,
                                                                                        this.EditCopyButton,
                                                                                        this.EditCutButton,
                                                                                        this.EditPasteButton,
                                                                                        this._Separator,
                                                                                        this.EditUndoButton,
                                                                                        this.EditRedoButton,
                                                                                        this.toolBarButton2,
                                                                                        this.EditFindButton,
                                                                                        this.EditFindNextButton,
                                                                                        this.EditReplaceButton,
                                                                                        this.toolBarButton3,
                                                                                        this.BookmarkToggleButton,
                                                                                        this.BookmarkNextButton,
                                                                                        this.BookmarkPrevButton,
                                                                                        this.BookmarkClearButton});
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(752, 25);
            this.toolBar1.TabIndex = 1;
            // 
            // FileNewButton
            // 
            this.FileNewButton.ImageIndex = 0;
            this.FileNewButton.ToolTipText = "New File";
            // 
            // FileOpenButton
            // 
            this.FileOpenButton.ImageIndex = 1;
            this.FileOpenButton.ToolTipText = "File Open";
            // 
            // FileSaveButton
            // 
            this.FileSaveButton.ImageIndex = 2;
            this.FileSaveButton.ToolTipText = "Save";
            // 
            // FilePrintButton
            // 
            this.FilePrintButton.ImageIndex = 3;
            this.FilePrintButton.ToolTipText = "Print";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // EditCopyButton
            // 
            this.EditCopyButton.ImageIndex = 4;
            this.EditCopyButton.ToolTipText = "Copy";
            // 
            // EditCutButton
            // 
            this.EditCutButton.ImageIndex = 5;
            this.EditCutButton.ToolTipText = "Cut";
            // 
            // EditPasteButton
            // 
            this.EditPasteButton.ImageIndex = 6;
            this.EditPasteButton.ToolTipText = "Paste";
            // 
            // _Separator
            // 
            this._Separator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // EditUndoButton
            // 
            this.EditUndoButton.ImageIndex = 7;
            this.EditUndoButton.ToolTipText = "Undo";
            // 
            // EditRedoButton
            // 
            this.EditRedoButton.ImageIndex = 8;
            this.EditRedoButton.ToolTipText = "Redo";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // EditFindButton
            // 
            this.EditFindButton.ImageIndex = 16;
            this.EditFindButton.ToolTipText = "Find";
            // 
            // EditFindNextButton
            // 
            this.EditFindNextButton.ImageIndex = 9;
            // 
            // EditReplaceButton
            // 
            this.EditReplaceButton.ImageIndex = 15;
            this.EditReplaceButton.ToolTipText = "Replace";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // BookmarkToggleButton
            // 
            this.BookmarkToggleButton.ImageIndex = 10;
            this.BookmarkToggleButton.ToolTipText = "Toggle Bookmark";
            // 
            // BookmarkNextButton
            // 
            this.BookmarkNextButton.ImageIndex = 11;
            this.BookmarkNextButton.ToolTipText = "Goto Next Bookmark";
            // 
            // BookmarkPrevButton
            // 
            this.BookmarkPrevButton.ImageIndex = 12;
            this.BookmarkPrevButton.ToolTipText = "Goto Previous Bookmark";
            // 
            // BookmarkClearButton
            // 
            this.BookmarkClearButton.ImageIndex = 13;
            this.BookmarkClearButton.ToolTipText = "Clear Bookmarks";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // StatusBar
            // 
            this.StatusBar.Location = new System.Drawing.Point(0, 579);
            this.StatusBar.Name = "StatusBar";
            this.StatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                                                         this.StatusBarPanel1,
                                                                                         this.statusBarPanel3,
                                                                                         this.StatusBarPanel2});
            this.StatusBar.ShowPanels = true;
            this.StatusBar.Size = new System.Drawing.Size(752, 22);
            this.StatusBar.TabIndex = 1;
            // 
            // StatusBarPanel1
            // 
            this.StatusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.StatusBarPanel1.Width = 576;
            // 
            // statusBarPanel3
            // 
            this.statusBarPanel3.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanel3.Width = 35;
            // 
            // StatusBarPanel2
            // 
            this.StatusBarPanel2.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.StatusBarPanel2.Width = 125;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.hScrollBar1,
                                                                                 this.vScrollBar1,
                                                                                 this.edx});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(752, 554);
            this.panel1.TabIndex = 2;
            // 
            // eDXPad
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(752, 601);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.panel1,
                                                                          this.toolBar1,
                                                                          this.StatusBar});
            this.ForeColor = System.Drawing.Color.Red;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "eDXPad";
            this.Text = "eDXPad";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EDXPad_Closing);
            this.Load += new System.EventHandler(this.EDXPad_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EDXPad_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.StatusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.StatusBarPanel2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Windows Forms, its common dialogs and the clipboard need a single-threaded apartment on
        /// the UI thread.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            // Runs the message loop until the form closes.
            Application.Run(new eDXPad());
        }

        /// <summary>
        /// Cancel, or Yes with a failed or cancelled save, keeps the window open. A dismissed
        /// prompt returns Cancel with YesNoCancel, so it also keeps the window open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Unmodified text skips the prompt and closes directly.
            if(edx.Modified) {
                switch(MessageBox.Show("The text in the file \"" + (this.FilePath.Length > 0 ? Path.GetFileName(this.FilePath) : "Untitled") + "\" has changed.\n\nDo you want to save the changes?",
                    AppName,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Exclamation))
                {
                    case DialogResult.Yes:
                        // Clearing before closing means edx is empty once the close goes ahead.
                        if(Save()) Clear();
                        else e.Cancel = true;
                        break;
                    case DialogResult.No:
                        Clear();
                        break;
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }

            // Called even when e.Cancel is set; it raises Closing, so EDXPad_Closing saves the
            // librarian even for a close that was cancelled.
            base.OnClosing (e);
        }

        /// <summary>
        /// Shows the About box on the first paint of the main window.
        /// </summary>
        private void EDXPad_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Unsubscribes before showing the modal box; otherwise each repaint of the main window
            // while the box is open would open another one.
            this.Paint -= new PaintEventHandler( EDXPad_Paint );
            HelpAbout_Click( this, new EventArgs() );
        }

        /// <summary>
        /// Sets initial UI state once the controls exist, then opens a file passed on the command
        /// line.
        /// </summary>
        private void EDXPad_Load(object sender, System.EventArgs e)
        {
            // Check marks are taken from real visibility so they start in step with the controls.
            ViewToolBar.Checked = toolBar1.Visible;
            ViewStatusBar.Checked = StatusBar.Visible;
            ViewSelectionMargin.Checked = edx.SelectionMarginEnabled;
            ViewVerticalScrollBar.Checked = vScrollBar1.Visible;
            ViewHorizontalScrollBar.Checked = hScrollBar1.Visible;
            
            UpdateUI();
            UpdateCursorLocation();
            // Called directly to fill the INS/OVR panel, since the event has not fired yet.
            edx_InsertModeChanged(this, new System.EventArgs());
            // Element 0 is the program itself, so a count above 1 means a file was given; for
            // example "eDXPad.exe notes.txt" opens notes.txt.
            if ( Environment.GetCommandLineArgs().Length > 1 )
            {
                Open( Environment.GetCommandLineArgs()[1]);
            }
        }

        #region Syntax Coloring Support Routines
        /// <summary>
        /// Makes the clicked language current, matching the menu text against each description's
        /// Name.
        /// </summary>
        protected void OnSCLanguageItemClick(object sender, System.EventArgs e)
        {
            MenuItem mi = (MenuItem) sender;
            // The first description with a matching Name wins; if none matches, the current
            // language is left unchanged.
            foreach( galroBex.eDX.LanguageDescription ldl in edx.Librarian.Languages)
            {
                if(ldl.Name == mi.Text)
                {
                    edx.Librarian.CurrentLanguage = ldl;
                    break;
                }
            }
        }

        /// <summary>
        ///  This is were we save the find/replace settings to the settings file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnCloseFindDialog(object sender, System.EventArgs e)
        {           
            Stream stream = null;

            try
            {
                // FileMode.Create replaces any existing file, so the file holds only the latest
                // settings.
                stream = new FileStream(Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "FindConfig.xml"),FileMode.Create,FileAccess.ReadWrite);
		
                // Write failures are discarded; the dialog is still disposed below.
                FindDialog.WriteSettings(stream);
            }
            catch(Exception)
            {
            }
            finally
            {
                // stream is null when the FileStream constructor threw, so Close runs only on a
                // real stream.
                if ( stream != null )
                    stream.Close();
            }

            // After this the field is null, so the next Find builds a fresh dialog that reads the
            // settings just saved.
            FindDialog.Dispose();
            FindDialog = null;
        }
        #endregion

        #region File Menu
        void FileNew_Click(object sender, System.EventArgs e)
        {
            // New handles the unsaved-changes prompt itself.
            New();
        }

        /// <summary>
        /// Shows an open dialog using the librarian's filter and opens the chosen file; cancelling
        /// does nothing.
        /// </summary>
        void FileOpen_Click(object sender, System.EventArgs e)
        {
            FileDialog dlg = new OpenFileDialog();

            dlg.Title = "Open file";
            dlg.Filter = FileDialogFilter;
            
            if( dlg.ShowDialog() == DialogResult.OK )
                Open(dlg.FileName);
        }

        void FileSave_Click(object sender, System.EventArgs e)
        {
            // The result is ignored here; Save has already shown any error.
            Save();
        }

        void FileSaveAs_Click(object sender, System.EventArgs e)
        {
            SaveAs();
        }

        void FilePrint_Click(object sender, System.EventArgs e)
        {
            // Printing is left entirely to edx.
            edx.Print();
        }

        void FileExit_Click(object sender, System.EventArgs e)
        {
            // Close runs OnClosing, so unsaved text is prompted for there.
            Close();
        }
        #endregion

        #region Edit Menu
        void EditUndo_Click(object sender, System.EventArgs e)
        {
            // Undo availability is shown through UpdateUI, which runs when edx raises
            // UndoStatusChanged.
            edx.Undo();
        }

        void EditRedo_Click(object sender, System.EventArgs e)
        {
            edx.Redo();
        }

        void EditCut_Click(object sender, System.EventArgs e)
        {
            edx.Cut();
        }

        void EditCopy_Click(object sender, System.EventArgs e)
        {
            edx.Copy();
        }

        void EditPaste_Click(object sender, System.EventArgs e)
        {
            edx.Paste();
        }

        void EditFormatMakeUpper_Click(object sender, System.EventArgs e)
        {
            // edx calls MakeUpperCaseString on the selected text and puts the result back.
            edx.EditSelection(new galroBex.eDX.eDX.EditSelectionCallback( MakeUpperCaseString));
        }

        void EditFormatMakeLower_Click(object sender, System.EventArgs e)
        {
            // Same path as upper-casing, with MakeLowerCaseString as the callback.
            edx.EditSelection(new galroBex.eDX.eDX.EditSelectionCallback ( MakeLowerCaseString));
        }

        private void edx_TextChanged(object sender, System.EventArgs e)
        {
            // Text edits can change what Copy, Cut, Undo and Redo allow, so the enabled states are
            // refreshed.
            UpdateUI();
        }

        private void edx_UndoStatusChanged(object sender, System.EventArgs e)
        {
            // Keeps Undo and Redo in step with edx's history sizes.
            UpdateUI();
        }

        private void EditDelete_Click(object sender, System.EventArgs e)
        {
            // Reached from the Delete menu item and its Del shortcut.
            edx.Delete();
        }

        private void EditSelectAll_Click(object sender, System.EventArgs e)
        {
            // Selecting everything raises a selection change, which refreshes the enabled states.
            edx.SelectAll();
        }

        /// <summary>
        /// Each caret move updates the position panel and clears the message panel, so search,
        /// replace and load messages vanish once the caret moves.
        /// </summary>
        private void edx_TextCursorChanged(object sender, System.EventArgs e)
        {
            UpdateCursorLocation();
            StatusBarPanel1.Text = "";
        }

        private void edx_TextSelectionChanged(object sender, System.EventArgs e)
        {
            // Selection decides Copy, Cut and the two case commands.
            UpdateUI();
        }


        private void EditFind_Click(object sender, System.EventArgs e)
        {
            // Opens the find dialog in find mode, or does nothing if one is already open.
            InvokeFindDialog(false);
        }

        private void EditFindReplace_Click(object sender, System.EventArgs e)
        {
            // Opens the find dialog in replace mode, or does nothing if one is already open.
            InvokeFindDialog(true);
        }

        /// <summary>
        /// Repeats the last search when edx still holds search arguments; otherwise opens the find
        /// dialog so a search can be set up.
        /// </summary>
        private void EditFindNext_Click(object sender, System.EventArgs e)
        {
            if ( edx.SearchArguments != null )
                ((galroBex.eDX.ISearchable)edx).SearchAndSelectNext();
            else
                InvokeFindDialog(false);
        }

        private void BookmarkToggle_Click(object sender, System.EventArgs e)
        {
            // The four bookmark handlers each pass straight to the matching edx call.
            edx.BookmarkToggle();
        }

        private void BookmarkNext_Click(object sender, System.EventArgs e)
        {
            edx.BookmarkNext();
        }

        private void BookmarkPrev_Click(object sender, System.EventArgs e)
        {
            edx.BookmarkPrev();
        }

        private void BookmarkClear_Click(object sender, System.EventArgs e)
        {
            edx.BookmarkClear();
        }
        #endregion

        #region View Menu
        /// <summary>
        /// Toggles visibility, then sets the check mark from the resulting value so the two cannot
        /// drift apart.
        /// </summary>
        private void ViewToolBar_Click(object sender, System.EventArgs e)
        {
            toolBar1.Visible = !toolBar1.Visible;
            ViewToolBar.Checked = toolBar1.Visible;		
        }

        private void ViewStatusBar_Click(object sender, System.EventArgs e)
        {
            // Same toggle-then-read pattern as the toolbar.
            StatusBar.Visible = !StatusBar.Visible;
            ViewStatusBar.Checked = StatusBar.Visible;
        }
        #endregion

        /// <summary>
        /// Modal About box owned by the main window; also opened once on first paint.
        /// </summary>
        private void HelpAbout_Click(object sender, System.EventArgs e)
        {
            About about = new About();
            about.Owner = this;
            about.ShowDialog();
        }

        /// <summary>
        /// Asks for a line number, bounded by the current line count, and moves the caret to column
        /// 0 of the line the dialog returns; cancelling leaves the caret where it was.
        /// </summary>
        private void EditGoto_Click(object sender, System.EventArgs e)
        {
            galroBex.eDX.GotoLineDialog gotod = new galroBex.eDX.GotoLineDialog((uint)edx.Lines.Count);
            if(gotod.ShowDialog() == DialogResult.OK)
            {
                // The returned number is used directly as the Y of the caret, with X set to 0.
                edx.TextCursor = new Point(0, (int)gotod.LineNumber );
            }		
        }

        private void ViewSelectionMargin_Click(object sender, System.EventArgs e)
        {
            // Same toggle-then-read pattern, applied to edx's selection margin.
            edx.SelectionMarginEnabled = !edx.SelectionMarginEnabled;
            ViewSelectionMargin.Checked = edx.SelectionMarginEnabled;
        }

        private void ViewVerticalScrollBar_Click(object sender, System.EventArgs e)
        {
            // Hiding the bar hides the control edx was given; edx keeps its reference to it.
            vScrollBar1.Visible = !vScrollBar1.Visible;
            ViewVerticalScrollBar.Checked = vScrollBar1.Visible;
        }

        private void ViewHorizontalScrollBar_Click(object sender, System.EventArgs e)
        {
            hScrollBar1.Visible = !hScrollBar1.Visible;
            ViewHorizontalScrollBar.Checked = hScrollBar1.Visible;
        }

        /// <summary>
        /// Reports replace results in the message panel. The two replace outcomes carry a count,
        /// e.g. Count 3 gives "Replaced 3 occurences."; any other result is rewrapped and passed to
        /// edx_SearchComplete so those messages are written in one place.
        /// </summary>
        private void edx_ReplaceComplete(object sender, galroBex.eDX.ReplaceCompleteEventArgs e)
        {
            switch(e.Result.MatchResult)
            {
                case galroBex.eDX.MatchResult.MatchesReplaced:
                    StatusBarPanel1.Text = "Replaced " + e.Result.Count + " occurences.";
                    break;

                case galroBex.eDX.MatchResult.MatchFoundRoFS:
                    StatusBarPanel1.Text = "Replaced " + e.Result.Count + " occurences and reached start of search.";
                    break;

                default:
                    // A new SearchCompleteEventArgs carries only the MatchResult, since the count
                    // does not apply there.
                    this.edx_SearchComplete( sender, new galroBex.eDX.SearchCompleteEventArgs(e.Result.MatchResult) );
                    break;
            }
        }

        /// <summary>
        /// Writes a message for the three search outcomes it knows; any other result clears the
        /// message panel.
        /// </summary>
        private void edx_SearchComplete(object sender, galroBex.eDX.SearchCompleteEventArgs e)
        {
            switch(e.Result)
            {
                case galroBex.eDX.MatchResult.MatchFound:
                    StatusBarPanel1.Text = "The expression was matched.";
                    break;
                
                case galroBex.eDX.MatchResult.NoMatchFound:
                    StatusBarPanel1.Text = "The expression could not be matched.";
                    break;
                
                case galroBex.eDX.MatchResult.ReachedStartOfSearch:
                    StatusBarPanel1.Text = "The starting point of the search was reached.";
                    break;

                default:
                    StatusBarPanel1.Text = "";
                    break;
            }
        }

        private void edx_InsertModeChanged(object sender, System.EventArgs e)
        {
            // Called from the event and once from Load to set the initial text.
            statusBarPanel3.Text = edx.InsertMode ? "INS" : "OVR";
        }

        /// <summary>
        /// Raised from base.OnClosing after the save prompt; it runs even when the close ends up
        /// cancelled.
        /// </summary>
        private void EDXPad_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SerializeLibrarian();
        }

        /// <summary>
        /// Rebuilds the language submenu each time it opens, dropping the placeholder or the
        /// earlier entries. Items follow the librarian's Languages order, and the one whose Name
        /// equals the current language's Name is checked; with no current language none is checked.
        /// </summary>
        private void LanguagesItem_Popup(object sender, System.EventArgs e)
        {
            MenuItem mi = (MenuItem) sender;

            mi.MenuItems.Clear();

            foreach( galroBex.eDX.LanguageDescription ldl in edx.Librarian.Languages)
            {
                // Each entry's click goes to OnSCLanguageItemClick, which finds the description
                // again by this text.
                MenuItem m = new MenuItem(ldl.Name, new EventHandler(OnSCLanguageItemClick));
                m.Checked = edx.Librarian.CurrentLanguage != null ? 
                    ldl.Name == edx.Librarian.CurrentLanguage.Name : false;

                mi.MenuItems.Add(m);
            }
        }

        /// <summary>
        /// Popup runs each time the menu opens. Copies of the Edit menu's Copy, Cut and Paste,
        /// which stay in the Edit menu, land in positions 0 to 2 here, ahead of the separator and
        /// the Language item; the last popup's copies are removed first.
        /// </summary>
        private void contextMenu1_Popup(object sender, System.EventArgs e)
        {
            // The menu starts with two fixed items, the separator and Language.
            ContextMenu cm = (ContextMenu) sender;

            // Copies are always inserted at the front, so deleting from index 0 down to two items
            // removes only them; on the first popup the count is already 2 and nothing is removed,
            // and after a popup the count is 5, so three are removed.
            while( cm.MenuItems.Count > 2 )
                cm.MenuItems.RemoveAt(0);
            // CloneMenu copies the Enabled state, which UpdateUI keeps current, and the Click
            // handlers of the Edit menu's items.
            cm.MenuItems.Add(0, EditCopy.CloneMenu());
            // Inserted at 1, after the Copy copy at 0.
            cm.MenuItems.Add(1, EditCut.CloneMenu());
            // Paste lands at 2, just ahead of the separator.
            cm.MenuItems.Add(2, EditPaste.CloneMenu());
        }

        /// <summary>
        /// Opens the help file through the shell; a failure such as a missing file is shown in a
        /// message box.
        /// </summary>
        private void DevGuide_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The relative path resolves against the working directory, not the executable's
                // folder used for Librarian.xml.
                System.Diagnostics.Process.Start(@".\edx.chm");
            }
            catch ( Exception msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            } 		
        }

        /// <summary>
        /// Hands the product page address to the shell to open; any failure is shown in a message
        /// box.
        /// </summary>
        private void HomePage_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(@"http://www.product-vendor.example/products/EdX");
            }
            catch ( Exception msg ) {
                MessageBox.Show( msg.Message,
                    AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error );
            } 		
        }
    }
}
