using Unity;
using System;
using System.Windows;
using iBardWpfClient.ViewModels.General;
using iBardWpfClient.Views.Assemblers.General;
using iBardWpfClient.Infrastructure.Helpers;

namespace iBardWpfClient.Infrastructure
{
    /// <summary>
    /// Static access point to the Unity container owned by the ContainerController passed to Init.
    /// </summary>
    public class ViewContainer
    {
        /// <summary>
        /// Stays null until Init runs, so any Instance, BuildUp, Resolve or RegisterInstance call
        /// before Init throws a NullReferenceException.
        /// </summary>
        private static ContainerController _containerContoller = null;

        //// Should be called just once during mainWindow class initialization
        public static void Init(ContainerController container)
        {
            _containerContoller = container;
        }

        public static IUnityContainer Instance
        {
            // CurrentContainer is read on every access, so if the controller switches containers,
            // later calls go to the new one.
            get { return _containerContoller.CurrentContainer; }
        }

        public static void BuildUp<T>(T obj)
        {
            Instance.BuildUp(obj);
        }

        #region WindowAndVMFabric

        /// <summary> 
        /// Creates appropriate assembler depending on presence of attribute <see cref="MultipleVMAttribute"/> in <typeparamref name="WndVM"/>,
        /// then builds up assembler and call <see cref="BaseAssembler.Assembly"/> method that is responsible for Window and VM binding
        /// </summary>
        /// <typeparam name="Wnd"> Window's type to be shown </typeparam>
        /// <typeparam name="WndVM"> ViewModel's type of window to be shown </typeparam>
        /// <param name="initAction"> Action called after window initialization and before any binding is set </param>
        public static void AssemblyWindowAndVM<Wnd, WndVM>(Action<Wnd> initAction) 
            where Wnd : Window, new()
            where WndVM : WindowViewModel, new()
        {
            // View models marked with MultipleVMAttribute get an assembler built over
            // MultipleVMs<WndVM>; all others get the simple window assembler.
            if (MultipleVMAttribute.IsDefined<WndVM>(true))
            {
                BuildUpAndRunMultipleWindowAssembler<Wnd, MultipleVMs<WndVM>, WndVM>(initAction);
            }
            else
            {
                BuildUpAndRunWindowAssembler<Wnd, WndVM>(initAction);
            }
        }

        public static void AssemblyWindowAndVM<Wnd, WndVM>() 
            where Wnd : Window, new()
            where WndVM : WindowViewModel, new()
        {
            // Passes no init action.
            AssemblyWindowAndVM<Wnd, WndVM>(null);
        }

        /// <summary> 
        /// Builds up assembler and call <see cref="BaseAssembler.Assembly"/> method that is responsible for Window and VM binding
        /// </summary>
        /// <typeparam name="Wnd"> Window's type to be shown </typeparam>
        /// <typeparam name="WndVM"> ViewModel's type of window to be shown </typeparam>
        /// <param name="initAction"> Action called after window initialization and before any binding is set </param>
        /// <param name="unloadOnClose"> Indicate whether unload assembler after wnd close </param>
        public static void AssemblyWindowAndVM<Wnd, WndVM>(Action<Wnd> initAction, bool unloadOnClose)
            where Wnd : Window, new()
            where WndVM : WindowViewModel, new()
        {
            // This overload always uses the simple assembler and never checks MultipleVMAttribute.
            SimpleWindowAssembler<Wnd, WndVM> assembler = new SimpleWindowAssembler<Wnd, WndVM>(initAction, unloadOnClose);
            BuildUpAndAssembly(assembler);
        }

        private static SimpleWindowAssembler<Wnd, WndVM> BuildUpAndRunWindowAssembler<Wnd, WndVM>(Action<Wnd> initAction)
            where Wnd : Window, new()
            where WndVM : WindowViewModel, new()
        {
            SimpleWindowAssembler<Wnd, WndVM> assembler = new SimpleWindowAssembler<Wnd, WndVM>(initAction);
            BuildUpAndAssembly(assembler);
            return assembler;
        }

        private static MultipleWindowAssembler<Wnd, MultipleVMsType, ItemVM> BuildUpAndRunMultipleWindowAssembler<Wnd, MultipleVMsType, ItemVM>(Action<Wnd> initAction)
            where Wnd : Window, new()
            where MultipleVMsType : MultipleVMs<ItemVM>
            where ItemVM : WindowViewModel, new()
        {
            MultipleWindowAssembler<Wnd, MultipleVMsType, ItemVM> assembler = new MultipleWindowAssembler<Wnd, MultipleVMsType, ItemVM>(initAction);
            BuildUpAndAssembly(assembler);
            return assembler;
        }
        
        /// <summary>
        /// BuildUp must come before Assembly so that injected dependencies are set before the
        /// assembler binds the window and view model.
        /// </summary>
        private static void BuildUpAndAssembly<T>(T assembler) where T: BaseAssembler
        {
            BuildUp(assembler);
            assembler.Assembly();
        }


        /// <summary>
        /// Follows the same build-up-then-assemble order and returns the assembler to the caller.
        /// </summary>
        public static AssemblerType SimpleRegisterAndRunAssembler<AssemblerType>() 
            where AssemblerType : BaseAssembler, new()
        {
            AssemblerType assembler = new AssemblerType();
            BuildUp(assembler);
            assembler.Assembly();
            return assembler;
        }
        #endregion 

        #region UnityContainerWrappers


        /// <summary>
        /// Registers obj as the unnamed instance for T in the current container.
        /// </summary>
        public static void RegisterInstance<T>(T obj)
        {
            Instance.RegisterInstance(obj);
        }

        public static T Resolve<T>()
        {
            return Instance.Resolve<T>();
        }

        #endregion
    }
}
