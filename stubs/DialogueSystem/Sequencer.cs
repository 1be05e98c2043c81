// Stand-in for the Dialogue System's sequencer: parses "Name(args)@time->Message(x)" and runs SequencerCommandName components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class Sequencer : MonoBehaviour
    {
        class Step
        {
            public string name;
            public string[] args;
            public float time;
            public string waitFor;
            public string endMessage;
            public float end;
        }

        /// <summary>
        /// "required" is accepted and ignored, so Stop drops such steps, where the Dialogue System
        /// still runs required commands when a line is skipped; after @ only a number or Message(x)
        /// is taken, not keywords such as {{end}}.
        /// </summary>
        static readonly Regex StepPattern = new Regex(
            @"^(?:required\s+)?(\w+)\s*\((.*?)\)\s*(?:@\s*(?:Message\s*\(\s*(.*?)\s*\)|([\d.]+)))?\s*(?:->\s*Message\s*\(\s*(.*?)\s*\))?$",
            RegexOptions.Singleline);
        static readonly Dictionary<string, Type> commandTypes = new Dictionary<string, Type>();

        readonly List<Step> queued = new List<Step>();
        readonly List<Step> delays = new List<Step>();
        readonly List<SequencerCommand> active = new List<SequencerCommand>();
        float elapsed;

        public bool IsPlaying
        {
            get { return queued.Count > 0 || delays.Count > 0 || active.Exists(c => !c.stopped); }
        }

        public void Play(string sequence)
        {
            elapsed = 0;
            List<Step> now = new List<Step>();
            foreach (string part in Split(sequence ?? string.Empty, ';'))
            {
                if (part.Length == 0) continue;
                Match m = StepPattern.Match(part);
                if (!m.Success)
                {
                    Debug.Log("Sequencer: can't parse '" + part + "'");
                    continue;
                }
                Step step = new Step { name = m.Groups[1].Value, args = Split(m.Groups[2].Value, ',').ConvertAll(Unquote).ToArray() };
                if (m.Groups[3].Success) step.waitFor = m.Groups[3].Value;
                if (m.Groups[4].Success) step.time = float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);
                if (m.Groups[5].Success) step.endMessage = m.Groups[5].Value;
                if (step.waitFor == null && step.time <= 0) now.Add(step);
                else queued.Add(step);
            }
            foreach (Step step in now) Run(step);
        }

        public void Message(string message)
        {
            foreach (Step step in queued.ToArray())
            {
                if (step.waitFor != message || !queued.Remove(step)) continue;
                Run(step);
            }
        }

        public void Stop()
        {
            queued.Clear();
            delays.Clear();
            foreach (SequencerCommand command in active)
            {
                if (command.stopped) continue;
                command.stopped = true;
                Destroy(command);
            }
            active.Clear();
        }

        void Update()
        {
            elapsed += Time.unscaledDeltaTime;
            foreach (Step step in queued.ToArray())
            {
                if (step.waitFor != null || step.time > elapsed || !queued.Remove(step)) continue;
                Run(step);
            }
            foreach (Step step in delays.ToArray())
            {
                if (step.end > elapsed || !delays.Remove(step)) continue;
                if (step.endMessage != null) Message(step.endMessage);
            }
            active.RemoveAll(c => c.stopped);
        }

        /// <summary>
        /// Only None and Delay are built in here; any other name needs a SequencerCommand subclass
        /// of that name, so the Dialogue System's own commands such as Camera or AnimatorPlay exist
        /// only where such a class is written.
        /// </summary>
        void Run(Step step)
        {
            if (step.name == "None") return;
            if (step.name == "Delay")
            {
                step.end = elapsed + float.Parse(step.args[0], CultureInfo.InvariantCulture);
                delays.Add(step);
                return;
            }
            Type type = FindCommand(step.name);
            if (type == null)
            {
                Debug.Log("Sequencer: no command SequencerCommand" + step.name);
                return;
            }
            SequencerCommand command = (SequencerCommand)gameObject.AddComponent(type);
            command.Initialize(this, step.args, step.endMessage);
            active.Add(command);
        }

        static Type FindCommand(string name)
        {
            Type found;
            if (commandTypes.TryGetValue(name, out found)) return found;
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type type in types)
                {
                    if (type != null && type.Name == "SequencerCommand" + name && type.IsSubclassOf(typeof(SequencerCommand))) found = type;
                }
            }
            commandTypes[name] = found;
            return found;
        }

        static string Unquote(string arg)
        {
            return arg.Length > 1 && arg[0] == '"' && arg[arg.Length - 1] == '"' ? arg.Substring(1, arg.Length - 2) : arg;
        }

        internal static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : separator;
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == separator)
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            return parts;
        }
    }
}
