/*
 * Builds views by type, with each registered presenter type mapped to a view type. GetView finds
 * the presenter whose generic base takes the requested view interface and creates the mapped view
 * with its parameterless constructor. It then builds the presenter by passing the view to the
 * presenter's constructor and initializes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Evvador.Presenters.Interfaces;

namespace Evvador
{
    public class PresentationChooser : IPresentationChooser
    {
        private IDictionary<Type, Type> m_presenters = new Dictionary<Type, Type>();

        public void RegisterPresenter(Type presenterType, Type viewType)
        {
            // Dictionary.Add throws when the same presenter type is registered twice.
            m_presenters.Add(presenterType, viewType);
        }

        public T GetView<T>() where T : class, IView
        {
            return getView<T>();
        }

        private Type GetPresenterType<T>() where T : class, IView
        {
            foreach (Type presenter in m_presenters.Keys)
            {
                // Only the direct base type is checked, and a presenter whose base is not generic
                // makes the index below throw. The first matching key wins.
                Type baseType = presenter.BaseType;

                if (baseType.GetGenericArguments()[0] == typeof(T))
                    return presenter;
            }

            throw new Exception(string.Format("No presenter registered that inherits PresenterBase<{0}>", typeof(T).Name));
        }

        private T getView<T>() where T : class, IView
        {
            Type presenterType = GetPresenterType<T>();
            Type viewType = LookupViewType(presenterType);
            T view = CreateView<T>(viewType);
            AttachPresenter(presenterType, view);
            
            return view;
        }
        
        private void AttachPresenter(Type presenterType, IView view)
        {
            // The chooser keeps no reference to the presenter it builds.
            IPresenter presenter = CreatePresenter(presenterType, view);
            presenter.Initialize();
        }


        private T CreateView<T>(Type viewType) where T : IView
        {
            return (T)Activator.CreateInstance(viewType);
        }

        private Type LookupViewType(Type presenterType)
        {
            if (m_presenters.ContainsKey(presenterType)) return m_presenters[presenterType];
            throw new Exception(string.Format("No form registered for [{0}]", presenterType.Name));
        }
        
        private IPresenter CreatePresenter(Type presenterType, IView view)
        {
            ConstructorInfo constructor = presenterType.GetConstructor(new Type[] { view.GetType() });
            if (constructor == null) throw new Exception(string.Format("No constructor with parameter ({0}) for {1}", view.GetType().Name, presenterType.Name));
            return constructor.Invoke(new object[] { view }) as IPresenter;
        }
    }
}
