// Stand-in for the data-binding frame VLabUIFrame.DataBinding.Binding: a view's binding context keeps its data
// context; binding sets have nothing to bind (the views declare no binding), so Build() does nothing.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace VLabUIFrame.DataBinding.Binding
{
    public interface IBindingContext
    {
        object DataContext { get; set; }
    }

    public class BindingSet<TTarget, TSource>
    {
        public void Build()
        {
        }
    }

    public static class BindingExtensions
    {
        private class Context : IBindingContext
        {
            public object DataContext { get; set; }
        }

        private static readonly ConditionalWeakTable<Behaviour, Context> contexts = new ConditionalWeakTable<Behaviour, Context>();

        public static IBindingContext BindingContext(this Behaviour behaviour) => contexts.GetValue(behaviour, b => new Context());

        public static BindingSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target, TSource source) where TTarget : Behaviour
            => new BindingSet<TTarget, TSource>();
    }
}
