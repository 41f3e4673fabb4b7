// Stand-in for the data-binding frame VLabUIFrame.DataBinding.Binding: the views declare no binding, so a view's
// binding context takes its data context and binds nothing, and Build() does nothing.
using UnityEngine;

namespace VLabUIFrame.DataBinding.Binding
{
    public interface IBindingContext
    {
        object DataContext { set; }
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
            public object DataContext { set { } }
        }

        private static readonly Context context = new Context();

        public static IBindingContext BindingContext(this Behaviour behaviour) => context;

        public static BindingSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target, TSource source) where TTarget : Behaviour
            => new BindingSet<TTarget, TSource>();
    }
}
