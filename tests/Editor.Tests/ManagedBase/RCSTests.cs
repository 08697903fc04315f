/*
 * Exercises ManagedBase's revision-control singleton RCS, its image loader and the geodetic
 * reference. The RCS tests register and switch IRCSProvider objects, then check the static fields
 * of IVRevisionControlSystem. Those fields should show the active provider's native object and an
 * active flag reaching the engine, and then being cleared. Every RCS test ends by deregistering or
 * by SetProvider(null), which empties the shared static slot again, and the assembly attribute
 * below runs the tests one after another. The image tests write small PNG files to the temp folder
 * and read them back through ImageLoader.
 */
using System.Drawing;
using System.IO;
using ManagedBase;
using VisUIDC;
using Xunit;

// The tests share the editor's and the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Editor.Tests.ManagedBaseTests
{
    public unsafe class RCSTests
    {
        /// <summary>
        /// Appends its Name plus "+" on activation or "-" on deactivation to Calls before passing
        /// the call to the base class. Calls must be set before the first activation. The third
        /// test gives both providers one list, so the order of calls across providers can be
        /// compared.
        /// </summary>
        class RecordingProvider : IRCSProvider
        {
            public System.Collections.Generic.List<string> Calls;
            public string Name;
            public override void OnActivate(bool bActive)
            {
                Calls.Add(Name + (bActive ? "+" : "-"));
                base.OnActivate(bActive);
            }
        }

        /// <summary>
        /// Registering the first provider must give a count of exactly 1. This holds because no
        /// other test here registers a provider, and this test deregisters its own at the end.
        /// </summary>
        [Fact]
        public void ActiveProviderHandsItsNativeRCSToTheEngineAndDisposeClearsIt()
        {
            IVRevisionControlSystem* pRCS = NativeHeap.New<IVRevisionControlSystem>();
            IRCSProvider provider = new IRCSProvider();
            provider.SetRCS(pRCS);
            RCS.RegisterRCSProvider(provider);
            Assert.Equal(1, RCS.GetRegisteredRCSProviderCount());

            // Making the registered provider current publishes the native object given to SetRCS
            // as ActiveInstance and sets ProviderActive.
            RCS.SetProvider(RCS.GetRegisteredRCSProvider(0));
            Assert.True(IVRevisionControlSystem.ActiveInstance == pRCS);
            Assert.True(IVRevisionControlSystem.ProviderActive);

            // RCS's constructor is private: the static slot is cleared through an instance's Dispose.
            ((System.IDisposable)System.Activator.CreateInstance(typeof(RCS), true)).Dispose();
            // Disposing a fresh RCS instance resets both engine fields and the managed
            // m_pProvider, even though that instance was never made current itself.
            Assert.True(IVRevisionControlSystem.ActiveInstance == null);
            Assert.False(IVRevisionControlSystem.ProviderActive);
            Assert.Null(RCS.m_pProvider);
            // Deregistering brings the registry count back to zero for later runs.
            RCS.DeregisterRCSProvider(provider);
        }

        /// <summary>
        /// With no provider set, GetProvider hands out a fallback named "NullRCProvider" that is
        /// already initialized. A second call returns the same object, and no native object is
        /// published to the engine.
        /// </summary>
        [Fact]
        public void GetProviderWithNoneSetGivesAnInitializedNullProvider()
        {
            RCS.SetProvider(null);
            IRCSProvider provider = RCS.GetProvider();
            Assert.Equal("NullRCProvider", provider.GetName());
            Assert.True(provider.IsInitialized());
            Assert.Same(provider, RCS.GetProvider());
            Assert.True(IVRevisionControlSystem.ActiveInstance == null);
            RCS.SetProvider(null);
        }

        /// <summary>
        /// The expected list is "first+" when first is set, nothing for setting first again, then
        /// "first-" before "second+" when switching. Only the provider that ends up current has its
        /// native object in ActiveInstance.
        /// </summary>
        [Fact]
        public void SwitchingProvidersDeactivatesTheOldOneFirstAndSettingTheSameAgainDoesNothing()
        {
            var calls = new System.Collections.Generic.List<string>();
            var first = new RecordingProvider { Calls = calls, Name = "first" };
            var second = new RecordingProvider { Calls = calls, Name = "second" };
            IVRevisionControlSystem* pSecond = NativeHeap.New<IVRevisionControlSystem>();
            second.SetRCS(pSecond);
            // Empties the slot first, so no provider left by an earlier test is active when the
            // recorded sequence begins.
            RCS.SetProvider(null);

            RCS.SetProvider(first);
            RCS.SetProvider(first);
            RCS.SetProvider(second);
            Assert.Equal(new[] { "first+", "first-", "second+" }, calls);
            Assert.True(IVRevisionControlSystem.ActiveInstance == pSecond);
            RCS.SetProvider(null);
        }
    }

    public class ImageLoaderTests
    {
        /// <summary>
        /// Fills a 4x2 bitmap with one colour and saves it as PNG under a unique temp name. The
        /// bitmap is 32-bit ARGB when withAlpha is set and 24-bit RGB otherwise.
        /// </summary>
        static string MakePng(Color color, bool withAlpha)
        {
            string path = Path.Combine(Path.GetTempPath(), "imageloader-" + System.Guid.NewGuid() + ".png");
            using (var bitmap = new Bitmap(4, 2, withAlpha ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 2; y++)
                        bitmap.SetPixel(x, y, color);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void LoadImageReturnsTheImageWithItsSizeAndFormat()
        {
            string info;
            // info is "width x height, pixel format". The ARGB source comes back as
            // Format32bppArgb after the PNG round trip.
            using (Image image = ImageLoader.LoadImage(MakePng(Color.Red, true), out info))
            {
                Assert.Equal(new Size(4, 2), image.Size);
                Assert.Equal("4x2, Format32bppArgb", info);
            }
        }

        [Fact]
        public void MissingFileThrows()
        {
            string info;
            // A path that does not exist raises FileNotFoundException rather than giving a null
            // image.
            Assert.Throws<FileNotFoundException>(() => ImageLoader.LoadImage("/nonexistent/missing.png", out info));
        }

        /// <summary>
        /// The alpha map puts its value in the red channel. An image with alpha 64 gives 64, while
        /// an opaque white image gives its brightness, 255.
        /// </summary>
        [Fact]
        public void AlphaMapTakesAlphaWhereThereIsOneAndBrightnessOtherwise()
        {
            using (var alpha = (Bitmap)ImageLoader.LoadAlphaMap(MakePng(Color.FromArgb(64, 255, 255, 255), true)))
                Assert.Equal(64, alpha.GetPixel(1, 1).R);
            using (var opaque = (Bitmap)ImageLoader.LoadAlphaMap(MakePng(Color.White, false)))
                Assert.Equal(255, opaque.GetPixel(1, 1).R);
            // 3x1 palette PNG whose third colour is transparent (tRNS 255, 255, 0)
            string palette = Path.Combine(Path.GetTempPath(), "imageloader-" + System.Guid.NewGuid() + ".png");
            File.WriteAllBytes(palette, System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAABCAMAAAAsPuSGAAAACVBMVEX/AAAAAP8A/wCHDR4IAAAAA3RSTlP//wDXyg1BAAAADElEQVR4nGNgYGQCAAAIAAQ24LCmAAAAAElFTkSuQmCC"));
            using (var indexed = (Bitmap)ImageLoader.LoadAlphaMap(palette))
                Assert.Equal(new byte[] { 255, 255, 0 }, new[] { indexed.GetPixel(0, 0).R, indexed.GetPixel(1, 0).R, indexed.GetPixel(2, 0).R });
        }

        [Fact]
        public void GeodeticReferenceIsKept()
        {
            // The latitude, longitude and altitude come back unchanged, in that order, from three
            // static fields.
            CSConversionHelpers.SetGeodeticReference(48.1, 11.5, 520.0);
            Assert.Equal(new[] { 48.1, 11.5, 520.0 }, new[] { CSConversionHelpers.GeodeticReference_Lat, CSConversionHelpers.GeodeticReference_Lng, CSConversionHelpers.GeodeticReference_Alt });
        }
    }
}
