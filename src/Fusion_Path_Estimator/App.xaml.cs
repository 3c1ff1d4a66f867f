using TELLERA_System.TELLERA_System_Structure;
using System.Windows;
using static Fusion_Path_Estimator.MainWindow;
using Fusion_Path_Estimator;
using TELLERA_System;

namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
