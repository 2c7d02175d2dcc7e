/*
 * Registers the client's services in a Ninject kernel and later, through InitializeControllers,
 * resolves and wires them eagerly. Load binds infrastructure services directly and binds most
 * controllers through ToTarget with a selector built from the constructor's controller type list.
 * It exposes many provider interfaces by resolving a controller and casting it, then hands the
 * module to an optional host callback for extra bindings. InitializeControllers runs against a
 * kernel that has loaded this module. It resolves the singleton controllers, passes them to the
 * standard service callback, starts the optional graphics engine and finally starts the connection
 * controller's reconnect timer.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Client.Common.Controllers.ListEntriesAdministration;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;
using Ninject;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace De.Lantavo.Client.Common
{
	/// <summary>
	/// TSetting flows into the setting and connection controller bindings and into
	/// InitializeControllers, so a kernel loaded with one TSetting has to be initialized through
	/// the same closed type; otherwise the setting controller lookup there finds no binding.
	/// </summary>
	public class LantavoClientNinjectModule<TSetting> : NinjectModule where TSetting : LantavoClientSetting, new()
	{
		private readonly bool _addPagesSuccessively;
		private readonly string _applicationDataPath;
		private readonly Action<IBindingRoot> _additionalLoad;
		private readonly Type[] _controllerTypes;
		/// <summary>
		/// Membership test over _controllerTypes; with an empty list it returns false for every
		/// type it is asked about.
		/// </summary>
		private readonly Func<Type, bool> _selector;

		public LantavoClientNinjectModule(bool addPagesSuccessively, string applicationDataPath, Action<IBindingRoot> additionalLoad, params Type[] controllerTypes)
		{
			_addPagesSuccessively = addPagesSuccessively;
			_applicationDataPath = applicationDataPath;
			_additionalLoad = additionalLoad;
			// A caller passing null explicitly for the params array gets an empty list, so the
			// selector never calls Contains on null.
			_controllerTypes = controllerTypes ?? new Type[] { };
			// The lambda reads the field each time it runs; because the field is readonly and set
			// just above, it always sees the final array.
			_selector = t => _controllerTypes.Contains(t);
		}

		public override void Load()
		{
			// Lets the bindings below yield null without Ninject throwing an ActivationException.
			// This covers the two ToConstant(null) services and any as-cast in a ToMethod binding
			// that fails.
			Kernel.Settings.AllowNullInjection = true;

			// Infrastructure services are bound straight to their classes as singletons, so the
			// selector plays no part in them.
			Bind<ILantavoBindingFactory>().To<LantavoBindingFactory>().InSingletonScope();
			Bind<ILantavoCommunicationContext>().To<LantavoStandardCommunicationContext>().InSingletonScope();
			Bind<ILantavoClientOfflineServerManager>().ToConstant((ILantavoClientOfflineServerManager)null);
			Bind<ILantavoChannelBuilder>().To<LantavoStandardChannelBuilder>().InSingletonScope();
			Bind<ILantavoServiceCallback>().To<LantavoStandardServiceCallback>().InSingletonScope();

			// From here on most controllers are bound the same way: ToTarget receives _selector, a
			// null second argument and a callback that binds the concrete class in singleton
			// scope.
			Bind<ILantavoScanPreviewManager<BitmapSource>>().ToTarget(_selector, null, b =>
				{
					b.To<LantavoDotNetScanManager>().InSingletonScope();
				});
			// The update manager is the preview manager object itself: the kernel resolves the
			// singleton preview manager and casts it, yielding null if that object doesn't
			// implement the update interface.
			Bind<ILantavoScanPreviewUpdateManager>().ToMethod(context => context.Kernel.Get<ILantavoScanPreviewManager<BitmapSource>>() as ILantavoScanPreviewUpdateManager);

			Bind<ILantavoWakeOnLanManager>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoWakeOnLanManager>().InSingletonScope();
			});

			Bind<ILantavoClientSettingController<TSetting>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoClientSettingController<TSetting>>().InSingletonScope();
			});

			Bind<ILantavoConnectionController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoConnectionController<TSetting>>().InSingletonScope();
				});

			Bind<ILantavoFileTransferController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoFileTransferController>().InSingletonScope();
				});

			Bind<ILantavoJobQueuesController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoJobQueuesController>().InSingletonScope();
				});

			// Ninject matches WithConstructorArgument by parameter name, so renaming the
			// addPagesSuccessively constructor parameter of the job items controller breaks
			// activation.
			Bind<ILantavoJobItemsController>().ToTarget(_selector, null, c =>
				{
					c
					.To<LantavoJobItemsController>()
					.InSingletonScope()
					.WithConstructorArgument("addPagesSuccessively", _addPagesSuccessively);
				});

			Bind<ILantavoMediaInfoController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoMediaInfoController>().InSingletonScope();
				});

			Bind<ILantavoMediaTagController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoMediaTagController>().InSingletonScope();
				});

			// As with the job items controller, the name applicationDataPath has to match the
			// preview controller's constructor parameter exactly.
			Bind<ILantavoPreviewController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoPreviewController>().InSingletonScope()
					.WithConstructorArgument("applicationDataPath", _applicationDataPath);
				});

			Bind<ILantavoPrinterInfoController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPrinterInfoController>().InSingletonScope();
			});

			Bind<ILantavoPrintServicePrinterController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPrintServicePrinterController>().InSingletonScope();
			});

			Bind<ILantavoPrintSetController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPrintSetController>().InSingletonScope();
			});

			Bind<ILantavoTargetController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoTargetController>().InSingletonScope();
			});

			Bind<ILantavoPageSizeController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPageSizeController>().InSingletonScope();
			});

			Bind<ILantavoSettingController>().ToTarget(_selector, null, c =>
				{
					c.To<LantavoSettingController>().InSingletonScope();
				});

			Bind<ILantavoScannerController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoScannerController>().InSingletonScope();
			});
			
			Bind<ILantavoMailboxController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoMailboxController>().InSingletonScope();
			});

			Bind<ILantavoSoftwareUpdateController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoSoftwareUpdateController>().InSingletonScope();
			});

			Bind<ILantavoUserAccountingController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoUserAccountingController>().InSingletonScope();
			});

			Bind<ILantavoPowerManagementController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPowerSaveController>().InSingletonScope();
			});

			Bind<ILantavoJobTransferManager>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoJobTransferManager>().InSingletonScope();
			});

			// Each closed generic list entry controller is a separate service, keyed by its entry
			// type, and gets its own controller class.
			Bind<ILantavoListEntryController<LantavoScalingPlacementPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoScalingPlacementPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoStampPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoStampPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoPrintQualityPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPrintQualityPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoScanQualityPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoScanQualityPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoFoldingPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoFoldingPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoHpglPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoHpglPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoPsPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoPsPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoFontEntry>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoFontPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoImageEntry>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoImagePresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoHotFolderPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoHotFolderPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoEmailPrintPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoEmailPrintPresetController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoColorProfile>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoColorProfileController>().InSingletonScope();
			});

			Bind<ILantavoListEntryController<LantavoMediaPreset>>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoMediaPresetController>().InSingletonScope();
			});

			// Unlike its neighbours, the scan accounting controller is bound directly, without the
			// selector.
			Bind<ILantavoScanAccountingController>().To<LantavoScanAccountingController>().InSingletonScope();


			Bind<ILantavoFileFormatOutputPresetController>().ToTarget(_selector, null, c =>
			{
				c.To<LantavoFileFormatOutputPresetController>().InSingletonScope();
			});

			Bind<ILantavoProviders>().To<LantavoProviders>().InSingletonScope();

			// These ToMethod bindings have no scope of their own, so each resolution asks the
			// kernel for the controller again and casts it. Consumers therefore share whatever
			// instance the controller binding produces, and a controller that lacks the provider
			// interface yields null.
			Bind<ILantavoPageSizeProvider>().ToMethod(context => context.Kernel.Get<ILantavoPageSizeController>() as ILantavoPageSizeProvider);
			Bind<ILantavoScalingPlacementPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoScalingPlacementPreset>>() as ILantavoScalingPlacementPresetProvider);
			Bind<ILantavoHpglPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoHpglPreset>>() as ILantavoHpglPresetProvider);
			Bind<ILantavoPsPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoPsPreset>>() as ILantavoPsPresetProvider);
			Bind<ILantavoStampPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoStampPreset>>() as ILantavoStampPresetProvider);
			Bind<ILantavoPrintQualityPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoPrintQualityPreset>>() as ILantavoPrintQualityPresetProvider);
			Bind<ILantavoScanQualityPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoScanQualityPreset>>() as ILantavoScanQualityPresetProvider);
			Bind<ILantavoFoldingPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoFoldingPreset>>() as ILantavoFoldingPresetProvider);
			Bind<ILantavoFontPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoFontEntry>>() as ILantavoFontPresetProvider);
			Bind<ILantavoJobTemplateSubsetProvider>().ToMethod(context => context.Kernel.Get<ILantavoJobItemsController>() as ILantavoJobTemplateSubsetProvider);
			// Font entries are exposed twice from the same controller: as the font preset provider
			// and as the generic list entry provider.
			Bind<ILantavoListEntryProvider<LantavoFontEntry>>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoFontEntry>>() as ILantavoListEntryProvider<LantavoFontEntry>);
			Bind<ILantavoListEntryProvider<LantavoImageEntry>>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoImageEntry>>() as ILantavoListEntryProvider<LantavoImageEntry>);
			// The media info subset provider is the media info controller cast to that interface.
			Bind<ILantavoMediaInfoSubsetProvider>().ToMethod(context => context.Kernel.Get<ILantavoMediaInfoController>() as ILantavoMediaInfoSubsetProvider);
			Bind<ILantavoFileSystemManager>().ToTarget(_selector, null, c => c.To<LantavoFileSystemManager>().InSingletonScope());

			// Notification entries come from the setting controller rather than from a controller
			// of their own. It needs to implement the list entry controller for
			// LantavoNotificationEntry; otherwise the cast returns null.
			Bind<ILantavoListEntryController<LantavoNotificationEntry>>().ToMethod(context => context.Kernel.Get<ILantavoSettingController>() as ILantavoListEntryController<LantavoNotificationEntry>);
			Bind<ILantavoHotFolderPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoHotFolderPreset>>() as ILantavoHotFolderPresetProvider);
			Bind<ILantavoEmailPrintPresetProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoEmailPrintPreset>>() as ILantavoEmailPrintPresetProvider);
			Bind<ILantavoColorProfileProvider>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoColorProfile>>() as ILantavoColorProfileProvider);
			// The stamp preset controller interface is not a separate object; it is the stamp
			// preset list entry controller cast to it.
			Bind<ILantavoStampPresetController>().ToMethod(context => context.Kernel.Get<ILantavoListEntryController<LantavoStampPreset>>() as ILantavoStampPresetController);
			Bind<ILantavoListEntryProvider<LantavoFileFormatOutputPreset>>().ToMethod(context => context.Kernel.Get<ILantavoFileFormatOutputPresetController>() as ILantavoListEntryProvider<LantavoFileFormatOutputPreset>);
			// There is no cast here, so this compiles only because the user accounting interface
			// converts implicitly to the authentication provider interface; this binding cannot
			// yield null through a failed cast.
			Bind<ILantavoAuthenticationProvider>().ToMethod(context => context.Kernel.Get<ILantavoUserAccountingController>());

			// Rebind removes every existing binding for the service before adding the new one.
			// These eight lines therefore replace the casting bindings above with dedicated
			// provider classes bound through the selector. They have to stay after the Bind calls:
			// placed before them, Bind would add a second binding and single resolution would
			// fail.
			Rebind<ILantavoStampPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoStampPresetProvider>().InSingletonScope());
			Rebind<ILantavoFoldingPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoFoldingPresetProvider>().InSingletonScope());
			Rebind<ILantavoScanQualityPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoScanQualityPresetProvider>().InSingletonScope());
			Rebind<ILantavoPrintQualityPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoPrintQualityPresetProvider>().InSingletonScope());
			Rebind<ILantavoPsPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoPsPresetProvider>().InSingletonScope());
			Rebind<ILantavoHpglPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoHpglPresetProvider>().InSingletonScope());
			Rebind<ILantavoScalingPlacementPresetProvider>().ToTarget(_selector, null, c => c.To<LantavoScalingPlacementPresetProvider>().InSingletonScope());
			// Also supersedes the job template subset provider that was bound to the job items
			// controller above.
			Rebind<ILantavoJobTemplateSubsetProvider>().ToTarget(_selector, null, c => c.To<LantavoJobTemplateSubsetProvider>().InSingletonScope());


			// Media info subsets are cached by a long key in one shared instance.
			Bind<ILantavoCache<long, LantavoMediaInfoSubset>>().To<LantavoMediaInfoSubsetCache>().InSingletonScope();

			Bind<ILantavoChangesManager>().To<LantavoChangesManager>().InSingletonScope();
			Bind<ILantavoCheckOrCreateDirectory>().To<LantavoCheckOrCreateDirectory>().InSingletonScope();
			Bind<ILantavoFileSystemFactory>().To<LantavoFileSystemFactory>().InSingletonScope();
			Bind<ILantavoScaleFactorsProvider>().To<LantavoDefaultScaleFactorsProvider>().InSingletonScope();
			// No graphics engine is registered by default; InitializeControllers tolerates the
			// null with a null-conditional call.
			Bind<ILantavoGraphicsEngineController>().ToConstant((ILantavoGraphicsEngineController)null);
			
			// Runs last, so a host's bindings can Rebind anything registered above; the module
			// itself serves as the IBindingRoot.
			if (_additionalLoad != null)
			{
				_additionalLoad(this);
			}
		}

		/// <summary>
		/// Static and closed over TSetting, so it must be called through the same generic type that
		/// was used to load the module.
		/// </summary>
		public static void InitializeControllers(IKernel kernel)
		{
			// A null kernel makes the whole initialization a silent no-op.
			if (kernel == null)
			{
				return;
			}

			try
			{
				// Resolving these now forces each singleton and its constructor work to happen in
				// this order rather than on first use; the results are discarded because the
				// kernel keeps the instances.
				kernel.Get<ILantavoClientSettingController<TSetting>>();
				kernel.Get<ILantavoFileTransferController>();
				kernel.Get<ILantavoJobItemsController>();
				kernel.Get<ILantavoMediaInfoController>();
				kernel.Get<ILantavoMediaTagController>();
				kernel.Get<ILantavoPreviewController>();
				kernel.Get<ILantavoPrinterInfoController>();
				kernel.Get<ILantavoPrintServicePrinterController>();
				kernel.Get<ILantavoPrintSetController>();
				kernel.Get<ILantavoTargetController>();
				kernel.Get<ILantavoSoftwareUpdateController>();
				kernel.Get<ILantavoScannerController>();
				kernel.Get<ILantavoUserAccountingController>();
				kernel.Get<ILantavoPowerManagementController>();
				kernel.Get<ILantavoFileFormatOutputPresetController>();

				// The cast to the concrete callback type throws InvalidCastException if a host
				// rebinds ILantavoServiceCallback to a different class.
				var callback = (LantavoStandardServiceCallback)kernel.Get<ILantavoServiceCallback>();
				// Arguments are positional, so their order must match the handler method's
				// parameter list; the job items controller is passed in both the first and the
				// seventh position.
				callback.InitializeServiceCallbackHandlers(
					kernel.Get<ILantavoJobItemsController>(),
					kernel.Get<ILantavoFileTransferController>(),
					kernel.Get<ILantavoPrintSetController>(),
					kernel.Get<ILantavoPrintServicePrinterController>(),
					kernel.Get<ILantavoChangesManager>(),
					kernel.Get<ILantavoConnectionController>(),
					kernel.Get<ILantavoJobItemsController>(),
					kernel.Get<ILantavoSettingController>(),
					kernel.Get<ILantavoMailboxController>(),
					kernel.Get<ILantavoSoftwareUpdateController>(),
					kernel.Get<ILantavoPowerManagementController>(),
					kernel.Get<ILantavoProviders>());

				// Starts the graphics engine only when a host has replaced the null constant bound
				// in Load.
				kernel.Get<ILantavoGraphicsEngineController>()?.StartGraphicsEngineProvider();

				// The reconnect timer starts last, after the callback has received all of its
				// handlers.
				kernel.Get<ILantavoConnectionController>().StartReconnectTimer();

			}
			catch (Exception ex)
			{
				// Any exception is traced, then rethrown with throw; so the caller still sees the
				// failure with its original stack trace. Singletons created before the failure
				// remain in the kernel.
				LantavoTracer.TraceException(ex);
				throw;
			}
		}
	}
}
