using System;
using System.Linq;
using System.Reflection;
using Assets.Payments;
using Engine;
using UnityEngine;

namespace Game.Tests.Game.Purchases
{
    /// <summary>
    /// Starts a purchase test: the game's start (unpaid billing, the shipped config, a new user),
    /// the UI root, and the prefabs of the purchase flow's dialogs.
    /// </summary>
    public static class PurchaseTestSupport
    {
        public static User Begin()
        {
            User user = GameTestSupport.Start();
            GameTestSupport.CreateUI();
            foreach (Type type in new[] { typeof(PurchaseExecutor), typeof(PurchaseDialog), typeof(SaleDialog), typeof(SpecialOfferDialog),
                typeof(SpecialDealDialog), typeof(VIPMemberDialog), typeof(VIPBecomeMemberDialog), typeof(VIPEducationDialog) })
            {
                var go = new GameObject(type.Name);
                Runtime.RegisterResource(type.Name, go);
                Fill(Add(go, type));
            }
            foreach (tk2dUIItem button in Prefab<SaleDialog>().PurchaseButtons)
            {
                Fill(button.gameObject.AddComponent<GenericButton>());
            }
            // An offer's image is shown only once one is loaded.
            Prefab<SpecialOfferDialog>().OfferImage.gameObject.SetActive(false);
            Prefab<SpecialDealDialog>().OfferImage.gameObject.SetActive(false);
            return user;
        }

        public static UILogic UI => Shown<UILogic>();

        public static T Prefab<T>() where T : Component => ((GameObject)Resources.Load(typeof(T).Name)).GetComponent<T>();

        public static PurchasePackage Package(string name) => PlatformConstants.PurchaseManager.GetPackageByName(name);

        // Buys the package the way the game's buy buttons do, and runs the executor's Start.
        public static PurchaseExecutor Buy(PurchasePackage package, string source = "test")
        {
            PurchaseExecutor executor = UI.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor");
            executor.Init(package, source);
            UI.DialogManager.Queue(executor, true);
            Runtime.RunFrames(1);
            return executor;
        }

        public static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

        // The events of that name logged while the action ran.
        public static StatsManager.LoggedEvent[] Events(string name, Action action)
        {
            int before = StatsManager.Instance.Events.Count;
            action();
            return StatsManager.Instance.Events.Skip(before).Where(e => e.Name == name).ToArray();
        }

        // Gives each public UI field of the component a child named after it, as the host binds its
        // prefabs (arrays get three, numbered); game components among them are filled the same way.
        private static void Fill(Component owner)
        {
            FieldInfo[] fields = owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(field =>
            {
                Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                return type != typeof(Camera) && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
            }).ToArray();
            Program.Bind(owner, fields.Select(f => f.Name).ToArray());
            foreach (FieldInfo field in fields.Where(f => f.FieldType.Assembly == typeof(PurchaseExecutor).Assembly && !f.FieldType.IsArray))
            {
                Fill((Component)field.GetValue(owner));
            }
        }

        private static Component Add(GameObject go, Type type)
        {
            return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
        }
    }
}
