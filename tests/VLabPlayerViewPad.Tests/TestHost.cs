/*
 * Sets up each test the way the player host does. It resets Engine and the message center, builds
 * an Autofac container holding a new VLabParameterMgr and VLabCommonUIManager, loads a lab into
 * the player and runs the pad registration. Because it keeps this state in static fields, the
 * assembly attribute turns off parallel test runs.
 */
using System.IO;
using Autofac;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VLabPlayerViewPad.Tests
{
    /// <summary>Does the host's part, as the player does: container, lab file, registration.</summary>
    public static class TestHost
    {
        public static VLabParameterMgr Player;
        public static VLabCommonUIManager UIManager;

        /// <summary>Starts on a lab file under tests' Data folder (a name) or on the lab file's text itself.</summary>
        public static VLabParameterMgr Start(string lab)
        {
            Engine.Reset();
            UIMessageCenter.Clear();
            Player = new VLabParameterMgr();
            UIManager = new VLabCommonUIManager();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(UIManager).As<VLabCommonUIManager>();
            builder.RegisterInstance(Player).As<IVLabParameterMgr>();
            DependencyInjection.Container = builder.Build();
            // The argument counts as a file name only when that file exists under Data; otherwise
            // it is taken as the lab text itself.
            string path = Path.Combine(System.AppContext.BaseDirectory, "Data", lab);
            PlayerEntry.LoadLab(File.Exists(path) ? File.ReadAllText(path) : lab, Player);
            PadRegister.Init();
            return Player;
        }

        public static T Open<T>(System.Type viewModelType, object data = null) where T : CommonUIView
        {
            // Throws InvalidCastException if the opened view is not a T.
            var view = (T)UIManager.OpenWnd(viewModelType, data);
            // One frame lets the new view set itself up before the test reads it.
            Engine.Step();
            return view;
        }

        public static GameObject Find(Component root, string path)
        {
            // Unity's Transform.Find returns null for a missing path, so .gameObject then throws
            // NullReferenceException.
            return root.transform.Find(path).gameObject;
        }
    }
}
