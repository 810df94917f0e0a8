using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using Yukar.Common.Resource;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EffectEditorPlugin.Tests
{
    /// <summary>Shared helpers: the example's sample project, private members, modal dialogs.</summary>
    public static class TestUtil
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A fresh sample project, as the example host makes it.</summary>
        public static PluginDef NewProject()
        {
            var dir = Path.Combine(Path.GetTempPath(), "EffectEditorTests", Guid.NewGuid().ToString("N"));
            var def = new PluginDef { catalog = Example.SampleProject.Build(dir) };
            EffectTool.selfDef = def;
            return def;
        }

        public static object Call(object target, string name, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            var method = type.GetMethods(All).Single(m => m.Name == name && m.GetParameters().Length == args.Length);
            try { return method.Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static T Get<T>(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, All);
                if (field != null) return (T)field.GetValue(target);
                var prop = type.GetProperty(name, All);
                if (prop != null) return (T)prop.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        /// <summary>
        /// Answers the modal windows that open while this is in force: each new form is handed to
        /// answer, which closes it (for example by setting its DialogResult). Dispose to stop.
        /// </summary>
        public static IDisposable OnModal(Action<Form> answer)
        {
            var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (known.Add(form) && form.Modal)
                        answer(form);
                    else if (!form.Visible)
                        known.Remove(form);
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>Answers every modal window with the given result.</summary>
        public static IDisposable Answer(DialogResult result)
        {
            return OnModal(f => f.DialogResult = result);
        }

        /// <summary>Lets queued window messages and timers run.</summary>
        public static void Pump(int ms = 50)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            do { Application.DoEvents(); System.Threading.Thread.Sleep(5); } while (DateTime.Now < end);
        }
    }

    /// <summary>An EffectEditPanel on the sample motion in a shown form, driven through its handlers.</summary>
    class PanelFixture : IDisposable
    {
        public readonly Form form = new Form { Size = new Size(1200, 800) };
        public readonly EffectEditPanel panel;
        public readonly NSprite rom;

        public PanelFixture(string tagPrefix)
        {
            TestUtil.NewProject();
            rom = Example.SampleProject.motion;
            panel = new EffectEditPanel(rom, tagPrefix) { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            form.Show();
            TestUtil.Pump(200);
        }

        public void Call(string name, params object[] args)
        {
            TestUtil.Call(panel, name, args);
            TestUtil.Pump();
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
        }
    }
}
