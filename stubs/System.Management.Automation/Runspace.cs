// Stand-in for PowerShell (System.Management.Automation): the runspace and pipeline a program uses
// to run script text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            return new Runspace();
        }
    }

    public class Runspace
    {
        internal bool IsOpen;

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline(this);
        }
    }

    /// <summary>
    /// One element of a pipeline: script text, or the name of a command run without parameters.
    /// </summary>
    public class Command
    {
        internal string Text;
        internal bool IsScript;
    }

    public class CommandCollection : Collection<Command>
    {
        public void AddScript(string scriptContents)
        {
            Add(new Command { Text = scriptContents, IsScript = true });
        }

        public void Add(string command)
        {
            Add(new Command { Text = command });
        }
    }

    /// <summary>
    /// Runs its commands in turn, each one's output piped into the next, and returns what the last
    /// one wrote.
    /// </summary>
    public class Pipeline
    {
        private Runspace runspace;

        internal Pipeline(Runspace runspace)
        {
            this.runspace = runspace;
            Commands = new CommandCollection();
        }

        public CommandCollection Commands { get; private set; }

        public Collection<PSObject> Invoke()
        {
            if (!runspace.IsOpen)
            {
                throw new InvalidOperationException("The runspace is not open.");
            }
            List<object> objects = new List<object>();
            foreach (Command command in Commands)
            {
                objects = command.IsScript
                    ? Engine.RunScript(command.Text)
                    : Engine.RunCommand(new List<string> { command.Text }, new List<bool> { false }, objects);
            }
            Collection<PSObject> results = new Collection<PSObject>();
            foreach (object obj in objects)
            {
                results.Add(new PSObject(obj));
            }
            return results;
        }
    }
}
