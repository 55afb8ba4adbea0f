namespace iBardWpfClient {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        public App() {
            InitializeComponent();
        }
    }
}
