using System;
using Helper;
using OpenCVForUnity;
using Xunit;
using static SandSDKWrapper;

namespace Tests
{
	/// <summary>Jobs 28-31: the SDK samples, the SDK wrapper and the helper libraries.</summary>
	public class SdkTests : SceneTest
	{
		class Wrapper : INativeWrapper, IDisposable
		{
			public IntPtr nativePtr { get; set; }
			public int disposed;
			public void Dispose() { disposed++; }
		}

		[Fact]
		public void NativeObjectCacheKeepsWeakWrappersPerTypeAndPointer()
		{
			var ptr = new IntPtr(0x1234);
			var w = new Wrapper { nativePtr = ptr };
			NativeObjectCache.AddObject(ptr, w);
			Assert.Same(w, NativeObjectCache.GetObject<Wrapper>(ptr));
			Assert.Null(NativeObjectCache.GetObject<string>(ptr));

			int created = 0;
			Func<IntPtr, Wrapper> create = p => { created++; return new Wrapper { nativePtr = p }; };
			Assert.Same(w, NativeObjectCache.CreateOrGetObject(ptr, create));
			var other = NativeObjectCache.CreateOrGetObject(new IntPtr(0x99), create);
			Assert.Same(other, NativeObjectCache.CreateOrGetObject(new IntPtr(0x99), create));
			Assert.Equal(1, created);

			NativeObjectCache.Flush();
			Assert.Equal(1, w.disposed);
			NativeObjectCache.RemoveObject<Wrapper>(ptr);
			Assert.Null(NativeObjectCache.GetObject<Wrapper>(ptr));
			GC.KeepAlive(other);

			Assert.Equal(ptr, NativeWrapper.GetNativePtr(w));
			Assert.Equal(IntPtr.Zero, NativeWrapper.GetNativePtr(null));
			Assert.Throws<ArgumentException>(() => NativeWrapper.GetNativePtr("not native"));
		}

		[Fact]
		public void DisposedObjectThrowsAndDisposesOnce()
		{
			var mat = new Mat(2, 2, CvType.CV_8UC1);
			mat.ThrowIfDisposed();
			mat.Dispose();
			mat.Dispose();
			Assert.True(mat.IsDisposed);
			Assert.Throws<ObjectDisposedException>(() => mat.ThrowIfDisposed());
		}

		[Fact]
		public void WrapperRefusesEveryCallBeforeInitLib()
		{
			Assert.Equal(ResultCode.NOT_INITIALIZED, CreateDetector(Device.PS3Eye, RunningMode.ACTIVE, Resolution.QVGA, out Detector d));
			var ps3 = new PS3EyeDetector();
			Assert.Equal(ResultCode.NOT_INITIALIZED, ps3.GetConfig(out Config c));
			Assert.Equal(ResultCode.NOT_INITIALIZED, ps3.SetConfig(c));
			Assert.Equal(ResultCode.NOT_INITIALIZED, ps3.Run(Resolution.QVGA, 30, ""));
			Assert.Equal(ResultCode.NOT_INITIALIZED, ps3.GetCamProperties(out CameraProperty p));
			Assert.Equal(ResultCode.NOT_INITIALIZED, ps3.GeBufferedOcclusionResults(out BufferedOcclusionResult r));
			Assert.Equal(0, r.frameNum);
			Assert.Equal(ResultCode.NOT_INITIALIZED, new PassiveDetector().GetResults(out Result res));
		}

		[Theory]
		[InlineData(Device.PS3Eye, RunningMode.PASSIVE, Resolution.QVGA)]
		[InlineData(Device.PS3Eye, RunningMode.ACTIVE, Resolution.HD)]
		[InlineData(Device.KINECT, RunningMode.PASSIVE, Resolution.VGA)]
		public void CreateDetectorRefusesWhatItDoesNotSupport(Device device, RunningMode mode, Resolution res)
		{
			Assert.Equal(ResultCode.SUCCESS, InitLib());
			Assert.Equal(ResultCode.INVALID_PARAMETER, CreateDetector(device, mode, res, out Detector d));
			Assert.Equal(0u, d.m_handle);
		}
			[Theory]
		[InlineData("PS3EyeSample", "CreateDetector:SUCCESS handle:", "result[]:0.25,0.5")]
		[InlineData("PS3EyeLightTrackerSample", "CreateDetector:SUCCESS handle:", "result[]:0,0.25,0.5")]
		public void SampleLogsEachStepAndTheTouches(string scene, string created, string touch)
		{
			string touches = System.IO.Path.Combine(Persistent, "touches.txt");
			System.IO.File.WriteAllText(touches, "0 0.25 0.5\n");
			NativeEnv("SANDSDK_TOUCH_FILE", touches);
			Runner.Start(scene);
			UnityEngine.Host.Step(2);
			string log = Log.ToString();
			Assert.Contains("ValidateLib:NOT_VALIDATED udid:genuine dll not found!", log);
			Assert.Contains("InitLib:SUCCESS", log);
			Assert.Contains(created, log);
			Assert.Contains("Run:SUCCESS", log);
			Assert.Contains("GetCamProperties:SUCCESS", log);
			Assert.Contains("SetCamProperties:SUCCESS", log);
			Assert.Contains("GeBufferedOcclusionResults:SUCCESS frames:1", log);
			Assert.Contains(touch, log);
		}

		[Fact]
		public void WrapperCallsReachTheSdkAndRoundTrip()
		{
			Assert.Equal(ResultCode.SUCCESS, InitLib());
			Assert.Equal(ResultCode.SUCCESS, PS3EyeDetector.InitPS3eyeDriver());
			Assert.Equal(ResultCode.SUCCESS, CreateDetector(Device.PS3Eye, RunningMode.ACTIVE, Resolution.VGA, out Detector d));
			var ps3 = Assert.IsType<PS3EyeDetector>(d);
			ps3.GetConfig(out Config config);
			config.lightThreshold = 77;
			config.kc.effective = 1;
			config.kc.corners[3].x = 0.5f;
			config.rotate = 3;
			Assert.Equal(ResultCode.SUCCESS, ps3.SetConfig(config));
			ps3.GetConfig(out Config back);
			Assert.Equal((77u, 1, 0.5f, 3), (back.lightThreshold, back.kc.effective, back.kc.corners[3].x, back.rotate));

			Assert.Equal(ResultCode.SUCCESS, ps3.Run(Resolution.VGA, 60, ""));
			ps3.GetCamProperties(out CameraProperty props);
			props.gain = 33;
			props.vFlip = 1;
			Assert.Equal(ResultCode.SUCCESS, ps3.SetCamProperties(props));
			ps3.GetCamProperties(out CameraProperty propsBack);
			Assert.Equal((33f, 1), (propsBack.gain, propsBack.vFlip));
			Assert.Equal(ResultCode.INVALID_PARAMETER, ps3.Run(Resolution.HD, 60, ""));

			Assert.Equal(ResultCode.SUCCESS, CreateDetector(Device.KINECT, RunningMode.PASSIVE, Resolution.KINECT_SIZE, out Detector p));
			var passive = Assert.IsType<PassiveDetector>(p);
			Assert.Equal(ResultCode.SUCCESS, passive.Detect(new ushort[512 * 424]));
			Assert.Equal(ResultCode.SUCCESS, passive.GetResults(out Result result));
			Assert.Equal((0, 0), (result.toolNum, result.terrainNum));

			Assert.Equal(ResultCode.SUCCESS, CreateDetector(Device.KINECT, RunningMode.ACTIVE, Resolution.QVGA, out Detector k));
			var blocks = Assert.IsType<KinectColorBlockDetector>(k);
			Assert.Equal(ResultCode.SUCCESS, blocks.Run());
			Assert.Equal(ResultCode.SUCCESS, blocks.GetResult(out ColorBlockResult colours));
			Assert.All(colours.item, b => Assert.Equal(-1, b.status));
			Assert.Equal(ResultCode.SUCCESS, blocks.GetColorCalibrationPosition(out ColorCalibPos calib));
			Assert.Equal(0, calib.num);

			Assert.Equal(ResultCode.SUCCESS, CreateDetector(Device.USBCAM, RunningMode.ACTIVE, Resolution.HALF_HD, out Detector u));
			Assert.Equal(ResultCode.SUCCESS, Assert.IsType<USBCamDetector>(u).Run(Resolution.HALF_HD, 0, ""));

			Assert.Equal(ResultCode.OPERATION_ERROR, DetectKC(new UnityEngine.Color32[4], 2, 2, out KeystoneCorrection kc));
			Assert.Equal(0, kc.effective);
		}
	}
}
