// Stand-in for the Dialogue System's sequencer command base: parameters by index and Stop().
using System;
using System.Globalization;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class SequencerCommand : MonoBehaviour
    {
        internal bool stopped;
        string[] parameters = new string[0];
        string endMessage;

        protected Sequencer Sequencer { get; private set; }

        internal void Initialize(Sequencer sequencer, string[] parameters, string endMessage)
        {
            Sequencer = sequencer;
            this.parameters = parameters;
            this.endMessage = endMessage;
        }

        protected string GetParameter(int i)
        {
            return i < parameters.Length ? parameters[i] : null;
        }

        protected T GetParameterAs<T>(int i, T defaultValue)
        {
            string value = GetParameter(i);
            if (string.IsNullOrEmpty(value)) return defaultValue;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        protected float GetParameterAsFloat(int i, float defaultValue)
        {
            return GetParameterAs(i, defaultValue);
        }

        protected bool GetParameterAsBool(int i, bool defaultValue)
        {
            return GetParameterAs(i, defaultValue);
        }

        protected void Stop()
        {
            if (stopped) return;
            stopped = true;
            if (endMessage != null) Sequencer.Message(endMessage);
            Destroy(this);
        }
    }
}
