using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace iBardWpfClient.Views.Modals
{
    /// <summary>
    /// Area over which the user moves the mouse to make a new encryption key. Every move adds the
    /// pointer position and time to the key's seed and advances Step; after StepsCount moves the
    /// seed is mixed with system random bytes into a 256-bit key, written to Key, and IsKeyReady
    /// is set.
    /// </summary>
    public class CypherKeyGenerator : Border
    {
        public const int StepsCount = 100;

        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(
            "Key", typeof(MemoryStream), typeof(CypherKeyGenerator));

        public static readonly DependencyProperty IsKeyReadyProperty = DependencyProperty.Register(
            "IsKeyReady", typeof(bool), typeof(CypherKeyGenerator),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
            "Step", typeof(int), typeof(CypherKeyGenerator),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty DegreeProperty = DependencyProperty.Register(
            "Degree", typeof(double), typeof(CypherKeyGenerator),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly MemoryStream _seed = new MemoryStream();

        public CypherKeyGenerator()
        {
            // A background makes the whole area take mouse moves.
            Background = Brushes.Transparent;
        }

        public MemoryStream Key
        {
            get { return (MemoryStream)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public bool IsKeyReady
        {
            get { return (bool)GetValue(IsKeyReadyProperty); }
            set { SetValue(IsKeyReadyProperty, value); }
        }

        public int Step
        {
            get { return (int)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// The progress as an angle, 360 when the key is ready.
        /// </summary>
        public double Degree
        {
            get { return (double)GetValue(DegreeProperty); }
            set { SetValue(DegreeProperty, value); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsKeyReady || Key == null)
                return;
            // A reset key (a new stream, step 0) starts a new seed.
            if (Step == 0)
                _seed.SetLength(0);
            Point position = e.GetPosition(this);
            var writer = new BinaryWriter(_seed);
            writer.Write(position.X);
            writer.Write(position.Y);
            writer.Write(DateTime.Now.Ticks);
            Step++;
            Degree = 360.0 * Step / StepsCount;
            if (Step >= StepsCount)
                MakeKey();
        }

        private void MakeKey()
        {
            var random = new byte[32];
            using (var generator = RandomNumberGenerator.Create())
                generator.GetBytes(random);
            byte[] key;
            using (var sha = SHA256.Create())
                key = sha.ComputeHash(_seed.ToArray());
            for (int i = 0; i < key.Length; i++)
                key[i] ^= random[i];
            Key.SetLength(0);
            Key.Write(key, 0, key.Length);
            IsKeyReady = true;
        }
    }
}
