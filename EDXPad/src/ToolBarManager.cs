/*
 * Keeps a table from each toolbar button to its list of click handlers, runs that list when the
 * button is clicked, and enables a button only while its list is non-empty. Update brings the
 * table in line with the toolbar's current buttons, so registration only reaches buttons that
 * Update has already seen.
 */
using System;
using System.Windows.Forms;

using System.Collections;

namespace EDXPad
{
    public class ToolBarManager
    {
        protected Hashtable Handlers;
        protected ToolBar ToolBar;
        
        public ToolBarManager(ToolBar toolbar)
        {
            Handlers = new Hashtable();
            ToolBar = toolbar;
            ToolBar.ButtonClick += OnToolBarButtonClick;
            
            Update();
        }
        
        protected void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // A button not yet seen by Update has no list and no handlers to run.
            ArrayList al = (ArrayList)Handlers[e.Button];
            if(al == null)
                return;
            // Handlers run in registration order, each getting the toolbar's sender and empty
            // event args.
            foreach(EventHandler eh in al)
                eh(sender, EventArgs.Empty);
        }
        
        public void Update()
        {
            ArrayList toRemove = new ArrayList();
            // Stale keys are collected first, because removing from a Hashtable while enumerating
            // its keys throws.
            foreach(ToolBarButton button in Handlers.Keys)
                {
                    if(!ToolBar.Buttons.Contains(button))
                        toRemove.Add(button);
                }
            
            foreach(ToolBarButton button in toRemove)
                Handlers.Remove(button);
            
            foreach(ToolBarButton button in ToolBar.Buttons)
                {
                    if(!Handlers.Contains(button))
                        {
                            Handlers[button] = new ArrayList();
                            // A new button starts disabled, since its list is still empty.
                            button.Enabled = false;
                        }
                    else
                        button.Enabled = ((ArrayList)Handlers[button]).Count != 0;
                }
        }
        
        public void RegisterClickHandler(ToolBarButton button, EventHandler handler, bool update)
        {
            ArrayList al = (ArrayList)Handlers[button];
            
            // Buttons added to the toolbar after the last Update are ignored here.
            if(al == null)
                return;
            
            al.Add(handler);
            
            // Passing false lets several registrations share one later Update; until then, Enabled
            // stays stale.
            if(update)
                Update();
        }
        
        public void UnregisterClickHandler(ToolBarButton button, EventHandler handler, bool update)
        {
            ArrayList al = (ArrayList)Handlers[button];
            
            if(al == null)
                return;
            
            al.Remove(handler);
            
            if(update)
                Update();
        }
    }
}
