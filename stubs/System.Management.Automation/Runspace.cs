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
            Error = new PipelineReader<object>();
        }

        public CommandCollection Commands { get; private set; }

        /// <summary>
        /// The non-terminating errors the commands wrote; HadErrors tells whether there were any.
        /// </summary>
        public PipelineReader<object> Error { get; private set; }

        public bool HadErrors { get; private set; }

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
                    ? Engine.RunScript(command.Text, Error.Items)
                    : Engine.RunCommand(new List<string> { command.Text }, new List<bool> { false }, objects, Error.Items);
            }
            HadErrors = Error.Items.Count > 0;
            Collection<PSObject> results = new Collection<PSObject>();
            foreach (object obj in objects)
            {
                results.Add(new PSObject(obj));
            }
            return results;
        }
    }

    public class PipelineReader<T>
    {
        internal List<T> Items = new List<T>();

        public int Count
        {
            get { return Items.Count; }
        }

        public Collection<T> ReadToEnd()
        {
            Collection<T> all = new Collection<T>(Items);
            Items = new List<T>();
            return all;
        }
    }
}
