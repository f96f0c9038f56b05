using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using garsaNex.XamlCore;
using garsaNex.XamlCore.EventCore;
using garsaNex.XamlCore.Input;
using garsaNex.XamlCore.PropertyCore;
using RoutedEvent = garsaNex.XamlCore.EventCore.RoutedEvent;
using RoutedEventArgs = garsaNex.XamlCore.EventCore.RoutedEventArgs;
using RoutedEventHandler = garsaNex.XamlCore.EventCore.RoutedEventHandler;
using Mouse = garsaNex.XamlCore.Input.Mouse;
using EventManager = garsaNex.XamlCore.EventCore.EventManager;
using RoutingStrategy = garsaNex.XamlCore.EventCore.RoutingStrategy;
using FrameworkPropertyMetadata = garsaNex.XamlCore.PropertyCore.FrameworkPropertyMetadata;

namespace garsaNex.Behaviors.DraggableBehavior {
  public static class DraggableBehavior {
    private static readonly DependencyProperty MouseHandlersCountProperty =
        DependencyPropertyManager.RegisterAttached("MouseHandlersCount",
            typeof (Int32), typeof (Behaviors.DraggableBehavior.DraggableBehavior), new PropertyMetadata(0));
    private static readonly DependencyProperty DraggableBehaviorDataProperty =
        DependencyPropertyManager.RegisterAttached("DraggableBehaviorData",
            typeof (DraggableBehaviorData), typeof (Behaviors.DraggableBehavior.DraggableBehavior),
            new PropertyMetadata(null));


    /// <summary>
    /// Identifies the IsDragged XamlCore attached property.
    /// </summary>
    private static readonly DependencyPropertyKey IsDraggedPropertyKey =
        DependencyPropertyManager.RegisterAttachedReadOnly("IsDragged",
            typeof (Boolean), typeof (Behaviors.DraggableBehavior.DraggableBehavior), new ReadOnlyPropertyMetadata(false));
    public static readonly DependencyProperty IsDraggedProperty = IsDraggedPropertyKey.DependencyProperty;

    /// <summary>
    /// Identifies the DragHeader XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty DragHeaderProperty =
        DependencyPropertyManager.RegisterAttached("DragHeader",
            typeof (UIElement), typeof (Behaviors.DraggableBehavior.DraggableBehavior), new PropertyMetadata(null, OnDragHeaderPropertyChanged));

    /// <summary>
    /// Identifies the DragTarget XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty DragTargetProperty =
        DependencyPropertyManager.RegisterAttached("DragTarget",
            typeof (UIElement), typeof (Behaviors.DraggableBehavior.DraggableBehavior), new PropertyMetadata(null, OnDragTargetPropertyChanged));

    /// <summary>
    /// Identifies the IsEnabled XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyPropertyManager.RegisterAttached("IsEnabled",
            typeof (Boolean), typeof (Behaviors.DraggableBehavior.DraggableBehavior),
            new PropertyMetadata(false, OnIsEnabledPropertyChanged));

    /// <summary>
    /// Identifies the ProcessHandledEvents XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty ProcessHandledEventsProperty =
        DependencyPropertyManager.RegisterAttached("ProcessHandledEvents",
            typeof (Boolean), typeof (Behaviors.DraggableBehavior.DraggableBehavior), new PropertyMetadata(false));

    /// <summary>
    /// Identifies the MarkHandledEvents XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty MarkHandledEventsProperty =
        DependencyPropertyManager.RegisterAttached("MarkHandledEvents",
            typeof (Boolean), typeof (Behaviors.DraggableBehavior.DraggableBehavior), new PropertyMetadata(false));

    /// <summary>
    /// Identifies the NonDraggable XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty NonDraggableProperty =
        DependencyPropertyManager.RegisterAttached("NonDraggable",
            typeof (Boolean), typeof (Behaviors.DraggableBehavior.DraggableBehavior),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Identifies the MouseMounter XamlCore attached property.
    /// </summary>
    public static readonly DependencyProperty MouseMounterProperty =
        DependencyPropertyManager.RegisterAttached("MouseMounter",
            typeof (UIElement), typeof (Behaviors.DraggableBehavior.DraggableBehavior),
            new PropertyMetadata(null, OnMouseMounterPropertyChanged));

    public static readonly DependencyProperty BounceThresholdProperty =
        DependencyPropertyManager.RegisterAttached("BounceThreshold",
            typeof (double?), typeof (Behaviors.DraggableBehavior.DraggableBehavior),
            new PropertyMetadata(null));


    public static readonly DependencyProperty NonDraggablePaddingProperty =
        DependencyPropertyManager.RegisterAttached("NonDraggablePadding",
            typeof(Thickness), typeof(Behaviors.DraggableBehavior.DraggableBehavior),
            new PropertyMetadata(default(Thickness)));

    /// <summary>
    /// Identifies the DisabledEvents dependency property.
    /// </summary>
    public static readonly DependencyProperty DisabledEventsProperty =
        DependencyPropertyManager.RegisterAttached("DisabledEvents",
            typeof (Boolean), typeof (Behaviors.DraggableBehavior.DraggableBehavior),
            new PropertyMetadata(false));

    /// <summary>
    /// Identifies the DragStart XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent DragStartEvent = EventManager.RegisterRoutedEvent("DragStart",
      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the DragEnter XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent DragEnterEvent = EventManager.RegisterRoutedEvent("DragEnter",
      RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the DragOver XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent DragOverEvent = EventManager.RegisterRoutedEvent("DragOver",
      RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the PreviewDragOver XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent PreviewDragOverEvent = EventManager.RegisterRoutedEvent("PreviewDragOver",
      RoutingStrategy.Tunnel, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the DragLeave XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent DragLeaveEvent = EventManager.RegisterRoutedEvent("DragLeave",
      RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the DragDrop XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent DragDropEvent = EventManager.RegisterRoutedEvent("DragDrop",
      RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the PreviewDragDrop XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent PreviewDragDropEvent = EventManager.RegisterRoutedEvent("PreviewDragDrop",
      RoutingStrategy.Tunnel, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the PreviewDragStart XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent PreviewDragStartEvent = EventManager.RegisterRoutedEvent("PreviewDragStart",
      RoutingStrategy.Tunnel, typeof (RoutedEventHandler), typeof (Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the DragComplete XamlCore routed event.
    /// </summary>
    public static readonly RoutedEvent DragCompleteEvent = EventManager.RegisterRoutedEvent("DragComplete",
      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the PreviewDragComplete routed event.
    /// </summary>
    public static readonly RoutedEvent PreviewDragCompleteEvent = EventManager.RegisterRoutedEvent(
      "PreviewDragComplete",
      RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the DragMove routed event.
    /// </summary>
    public static readonly RoutedEvent DragMoveEvent = EventManager.RegisterRoutedEvent("DragMove",
      RoutingStrategy.Bubble, typeof(DragMoveRoutedEventHandler), typeof(Behaviors.DraggableBehavior.DraggableBehavior));

    /// <summary>
    /// Identifies the PreviewDragMove routed event.
    /// </summary>
    public static readonly RoutedEvent PreviewDragMoveEvent = EventManager.RegisterRoutedEvent("PreviewDragMove",
      RoutingStrategy.Tunnel, typeof(DragMoveRoutedEventHandler), typeof(Behaviors.DraggableBehavior.DraggableBehavior));

    private static BounceHandler bounceHandler;


    /// <summary>
    /// Links a header, its target and an optional mouse mounter. The same instance is stored on
    /// both the header and the target, so a lookup from either element finds the whole set.
    /// </summary>
    private class DraggableBehaviorData {
      internal readonly UIElement Header;
      internal readonly UIElement MouseMounter;
      internal readonly UIElement Target;

      internal DraggableBehaviorData(UIElement header, UIElement target, UIElement mouseMounter) {
        this.Header = header;
        this.Target = target;
        this.MouseMounter = mouseMounter;
      }

      internal void Attach() {
        this.Header.SetValue(Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty, this);
        this.Target.SetValue(DraggableBehavior.DraggableBehaviorDataProperty, this);
      }

      internal void Detach() {
        this.Header.ClearValue(Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty);
        this.Target.ClearValue(DraggableBehavior.DraggableBehaviorDataProperty);
      }
    }

    /// <summary>
    /// Reverses Initialize. The mounter's handlers are removed only when its count falls to 0, so
    /// other headers that share the same mounter keep working. The element must carry behaviour
    /// data, or the lookup below fails.
    /// </summary>
    private static void Deinitialize(UIElement element) {
      var behaviorData = (DraggableBehaviorData) element.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty);
      var dragHeader = behaviorData.Header;
      var mouseMounter = behaviorData.MouseMounter;

      behaviorData.Detach();

      // Falls back to the header in the same way as Initialize, so the count is decremented on the
      // same element it was incremented on.
      mouseMounter = mouseMounter ?? dragHeader;

      dragHeader.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseDown));

      mouseMounter.SetValue(Behaviors.DraggableBehavior.DraggableBehavior.MouseHandlersCountProperty,
                            (int) mouseMounter.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.MouseHandlersCountProperty) - 1);

      if ((int) mouseMounter.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.MouseHandlersCountProperty) == 0) {
        mouseMounter.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseUp));
        mouseMounter.MouseMove -= new MouseEventHandler(OnMouseMove);
        mouseMounter.LostMouseCapture -= new MouseEventHandler(OnLostMouseCapture);
      }
    }

    /// <summary>
    /// Attaches the shared data to both the header and the target. The up, move and lost-capture
    /// handlers are added to the mouse mounter only once, however many headers share it.
    /// MouseHandlersCount is the reference count that Deinitialize decrements.
    /// </summary>
    private static void Initialize(UIElement dragHeader, UIElement dragTarget, UIElement mouseMounter) {
      Mouse.EnsureGlobalMouseInteractionEnabled();

      var behaviorData = new DraggableBehaviorData(dragHeader, dragTarget, mouseMounter);

      behaviorData.Attach();

      mouseMounter = mouseMounter ?? dragHeader;

      // handledEventsToo is true, so a press that a child has already handled still arrives here.
      // OnMouseDown then decides, using ProcessHandledEvents, whether to act on it.
      dragHeader.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseDown), true);

      if ((int) mouseMounter.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.MouseHandlersCountProperty) == 0) {
        mouseMounter.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseUp), true);
        mouseMounter.MouseMove += new MouseEventHandler(OnMouseMove);
        mouseMounter.LostMouseCapture += new MouseEventHandler(OnLostMouseCapture);
      }

      mouseMounter.SetValue(Behaviors.DraggableBehavior.DraggableBehavior.MouseHandlersCountProperty,
                            (int) mouseMounter.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.MouseHandlersCountProperty) + 1);
    }

    /// <summary>
    /// Gets or sets the drag start point.
    /// This property has no meaning outside drag operations
    /// and allows tracking the drag initial mouse position
    /// across the application.
    /// </summary>
    public static Point DragStartPoint { get; set; }

    public static UIElement DraggedElement { get; private set; }

    private static UIElement DraggedElementInternal { get; set; }

    public static Point ElementOrigin { get; set; }

    private static bool ImplicitlyInitialized { get; set; }

    public static bool IsDragging { get; private set; }

    private static bool IsDraggingInternal { get; set; }

    public static void SetNonDraggablePadding(UIElement element, Thickness value)
    {
      element.SetValue(NonDraggablePaddingProperty, value);
    }

    public static Thickness GetNonDraggablePadding(UIElement element)
    {
      return (Thickness)element.GetValue(NonDraggablePaddingProperty);
    }

    public static void SetDisabledEvents(UIElement element, bool value)
    {
      element.SetValue(DisabledEventsProperty, value);
    }

    public static bool GetDisabledEvents(UIElement element)
    {
      return (bool)element.GetValue(DisabledEventsProperty);
    }


    #region Event helpers

    /// <summary>
    /// Adds a handler for the DragComplete attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragCompleteHandler(DependencyObject depObj, RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragCompleteEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the DragDrop attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragDropHandler(DependencyObject depObj, RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragDropEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the DragEnter attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragEnterHandler(DependencyObject depObj, RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragEnterEvent, handler, false);
      TrackMouseInside((UIElement) depObj);
    }

    /// <summary>
    /// Adds a handler for the DragLeave attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragLeaveHandler(DependencyObject depObj, RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragLeaveEvent, handler, false);
      TrackMouseInside((UIElement) depObj);
    }

    /// <summary>
    /// Adds a handler for the DragMove attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragMoveHandler(DependencyObject depObj, DragMoveRoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragMoveEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the DragOver attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragOverHandler(DependencyObject depObj, RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragOverEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the DragStart attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddDragStartHandler(DependencyObject depObj, RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, DragStartEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the PreviewDragComplete attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddPreviewDragCompleteHandler(DependencyObject depObj,
                                                     RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, PreviewDragCompleteEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the PreviewDragDrop attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddPreviewDragDropHandler(DependencyObject depObj,
                                                 RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, PreviewDragDropEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the PreviewDragMove attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddPreviewDragMoveHandler(DependencyObject depObj,
                                                 DragMoveRoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, PreviewDragMoveEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the PreviewDragOver attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddPreviewDragOverHandler(DependencyObject depObj,
                                                 RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, PreviewDragOverEvent, handler, false);
    }

    /// <summary>
    /// Adds a handler for the PreviewDragStart attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void AddPreviewDragStartHandler(DependencyObject depObj,
                                                  RoutedEventHandler handler) {
      EventManager.AddHandler((UIElement) depObj, PreviewDragStartEvent, handler, false);
    }

    /// <summary>
    /// Removes a handler for the DragComplete attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragCompleteHandler(DependencyObject depObj,
                                                 RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragCompleteEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the DragDrop attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragDropHandler(DependencyObject depObj,
                                             RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragDropEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the DragEnter attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragEnterHandler(DependencyObject depObj,
                                              RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragEnterEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the DragLeave attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragLeaveHandler(DependencyObject depObj,
                                              RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragLeaveEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the DragMove attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragMoveHandler(DependencyObject depObj,
                                             DragMoveRoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragMoveEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the DragOver attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragOverHandler(DependencyObject depObj,
                                             RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragOverEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the DragStart attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemoveDragStartHandler(DependencyObject depObj,
                                              RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, DragStartEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the PreviewDragComplete attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemovePreviewDragCompleteHandler(DependencyObject depObj,
                                                        RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, PreviewDragCompleteEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the PreviewDragDrop attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemovePreviewDragDropHandler(DependencyObject depObj,
                                                    RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, PreviewDragDropEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the PreviewDragMove attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemovePreviewDragMoveHandler(DependencyObject depObj,
                                                    DragMoveRoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, PreviewDragMoveEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the PreviewDragOver attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemovePreviewDragOverHandler(DependencyObject depObj,
                                                    RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, PreviewDragOverEvent, handler);
    }

    /// <summary>
    /// Removes a handler for the PreviewDragStart attached event.
    /// </summary>
    /// <param name="depObj">Object to attach the event handler to.</param>
    /// <param name="handler">Event handler to attach.</param>
    public static void RemovePreviewDragStartHandler(DependencyObject depObj,
                                                     RoutedEventHandler handler) {
      EventManager.RemoveHandler((UIElement) depObj, PreviewDragStartEvent, handler);
    }

    /// <summary>
    /// Every Raise method follows the same pattern: a tunnelling preview is raised first, and
    /// marking it handled suppresses the bubbling event. DisabledEvents on the element turns off
    /// all of its notifications.
    /// </summary>
    private static void RaiseDragComplete(UIElement element) {
      if (SkipEvents(element))
        return;

      var previewArgs = new RoutedEventArgs(PreviewDragCompleteEvent);

      EventManager.RaiseEvent(element, previewArgs);

      if (previewArgs.Handled)
        return;

      var eventArgs = new RoutedEventArgs(DragCompleteEvent);
      EventManager.RaiseEvent(element, eventArgs);
    }

    private static void RaiseDragDrop(UIElement element) {
      if (SkipEvents(element))
        return;

      if (SkipDragDropEvent(element))
        return;

      var previewArgs = new RoutedEventArgs(PreviewDragDropEvent, element);

      EventManager.RaiseEvent(element, previewArgs);

      if (previewArgs.Handled)
        return;

      var eventArgs = new RoutedEventArgs(DragDropEvent, element);
      EventManager.RaiseEvent(element, eventArgs);
    }

    private static void RaiseDragEnter(UIElement element) {
      if (SkipEvents(element))
        return;

      if (SkipDragDropEvent(element))
        return;

      var eventArgs = new RoutedEventArgs(DragEnterEvent);
      EventManager.RaiseEvent(element, eventArgs);
    }

    private static void RaiseDragLeave(UIElement element) {
      if (SkipEvents(element))
        return;

      if (SkipDragDropEvent(element))
        return;

      var eventArgs = new RoutedEventArgs(DragLeaveEvent);
      EventManager.RaiseEvent(element, eventArgs);
    }


    private static void RaiseDragMove(UIElement element, Vector delta) {
      if (SkipEvents(element))
        return;

      // A null element is also caught here. The move events need an active drag, even though the
      // caller only invokes this after the threshold.
      if (element == null || !IsDraggingInternal)
        return;
      var previewArgs = new DragMoveRoutedEventArgs(PreviewDragMoveEvent, delta, ElementOrigin);

      EventManager.RaiseEvent(element, previewArgs);

      if (previewArgs.Handled)
        return;

      var eventArgs = new DragMoveRoutedEventArgs(DragMoveEvent, delta, ElementOrigin);

      EventManager.RaiseEvent(element, eventArgs);
    }

    private static void RaiseDragOver(UIElement element) {
      if (SkipEvents(element))
        return;

      if (SkipDragDropEvent(element) || !IsDraggingInternal)
        return;

      var previewArgs = new RoutedEventArgs(PreviewDragOverEvent, element);

      EventManager.RaiseEvent(element, previewArgs);

      if (previewArgs.Handled)
        return;

      var eventArgs = new RoutedEventArgs(DragOverEvent, element);
      EventManager.RaiseEvent(element, eventArgs);
    }

    private static void RaiseDragStart(UIElement element) {
      if (SkipEvents(element))
        return;

      var previewArgs = new RoutedEventArgs(PreviewDragStartEvent);

      EventManager.RaiseEvent(element, previewArgs);

      if (previewArgs.Handled)
        return;

      var eventArgs = new RoutedEventArgs(DragStartEvent);
      EventManager.RaiseEvent(element, eventArgs);
    }

    private static bool SkipEvents(UIElement uie)
    {
      return uie == null || GetDisabledEvents(uie);
    } 
    #endregion

    /// <summary>
    /// Starts a drag from code on an element that may have no behaviour attached. In that case it
    /// is attached here and removed again when the drag completes. The mouse must still be over the
    /// element, because OnDragStart checks Mouse.HostPoint against the header.
    /// </summary>
    public static void BeginDragMove(UIElement element) {
      bool initializedHere = !IsInitialized(element);
      if (initializedHere)
        Behaviors.DraggableBehavior.DraggableBehavior.Initialize(element, element, null);

      // The flag is set only for a drag that started, so a refused start neither leaves the
      // behaviour attached nor marks another drag's target for removal.
      if (OnDragStart(element, element))
        ImplicitlyInitialized = initializedHere;
      else if (initializedHere)
        Deinitialize(element);
    }

    [TypeConverter(typeof (XamlCore.Converters.NullableTypeConverter<double>))]
    public static double? GetBounceThreshold(UIElement element) {
      return (double?) element.GetValue(BounceThresholdProperty);
    }

    public static UIElement GetDragHeader(DependencyObject depObj) {
      return (UIElement) depObj.GetValue(DragHeaderProperty);
    }

    public static UIElement GetDragTarget(DependencyObject depObj) {
      return (UIElement) depObj.GetValue(DragTargetProperty);
    }

    public static bool GetIsDragged(DependencyObject depObj) {
      return (bool) depObj.GetValue(IsDraggedProperty);
    }

    public static bool GetIsEnabled(UIElement element) {
      return (bool) element.GetValue(IsEnabledProperty);
    }

    public static bool GetMarkHandledEvents(DependencyObject depObj) {
      return (bool) depObj.GetValue(MarkHandledEventsProperty);
    }

    public static UIElement GetMouseMounter(UIElement element) {
      return (UIElement) element.GetValue(MouseMounterProperty);
    }

    public static bool GetNonDraggable(DependencyObject depObj) {
      return (bool) depObj.GetValue(NonDraggableProperty);
    }

    public static bool GetProcessHandledEvents(DependencyObject depObj) {
      return (bool) depObj.GetValue(ProcessHandledEventsProperty);
    }

    [TypeConverter(typeof (XamlCore.Converters.NullableTypeConverter<double>))]
    public static void SetBounceThreshold(UIElement element, double? value) {
      element.SetValue(BounceThresholdProperty, value);
    }

    public static void SetDragHeader(DependencyObject depObj, UIElement value) {
      depObj.SetValue(DragHeaderProperty, value);
    }

    public static void SetDragTarget(DependencyObject depObj, UIElement value) {
      depObj.SetValue(DragTargetProperty, value);
    }

    public static void SetIsEnabled(UIElement element, bool value) {
      element.SetValue(IsEnabledProperty, value);
    }

    public static void SetMarkHandledEvents(DependencyObject depObj, bool value) {
      depObj.SetValue(MarkHandledEventsProperty, value);
    }

    public static void SetMouseMounter(UIElement element, UIElement value) {
      element.SetValue(MouseMounterProperty, value);
    }

    public static void SetNonDraggable(DependencyObject depObj, bool value) {
      depObj.SetValue(NonDraggableProperty, value);
    }

    public static void SetProcessHandledEvents(DependencyObject depObj, bool value) {
      depObj.SetValue(ProcessHandledEventsProperty, value);
    }

    public static void StopDragMove() {
      if (IsDragging)
        OnDragComplete();
    }

    /// <summary>
    /// Tracks the distance moved since mouse-down and runs its action once, the first time the
    /// distance reaches the threshold.
    /// </summary>
    private class BounceHandler {
      private double currentLength;
      private double thresholdLength;

      public BounceHandler(Action action) {
        this.CrossThresholdAction = action;
      }

      private Action CrossThresholdAction { get; set; }

      public double CurrentLength
      {
        set {
          this.currentLength = value;

          // The crossing fires only once per handler, because IsThresholdCrossed is never reset. A
          // new drag gets a fresh BounceHandler from OnDragStart.
          if (this.currentLength >= this.thresholdLength && !this.IsThresholdCrossed)
            this.OnDebounced();
        }
      }

      public bool IsThresholdCrossed { get; private set; }

      public double ThresholdLength {
        set { this.thresholdLength = value; }
      }

      private void OnDebounced() {
        this.IsThresholdCrossed = true;

        if (this.CrossThresholdAction != null)
          this.CrossThresholdAction();
      }
    }

    internal static bool IsInitialized(UIElement element) {
      return element.GetValue(DraggableBehavior.DraggableBehaviorDataProperty) != null;
    }

    private static ILayoutManager GetLayoutManager(UIElement element) {
      // Uses the element's own manager if it has one, and otherwise the manager of its parent.
      return LayoutManager.GetManager(element) ?? LayoutManager.GetParentManager(element);
    }

    /// <summary>
    /// Ends the current drag. It returns false when no drag was in progress, and that result is
    /// what decides e.Handled in OnMouseUp.
    /// </summary>
    private static bool OnDragComplete() {
      if (!IsDraggingInternal)
        return false;

      UIElement dragTarget = DraggedElementInternal;

      // When the threshold was never crossed, no DragStart was raised, so DragLeave, DragDrop and
      // DragComplete are skipped as well. Only the internal state and the mouse capture are reset
      // below.
      if (bounceHandler.IsThresholdCrossed) {
        // Leaves are raised in reverse order of entry, the innermost element first, which mirrors
        // the order in which the enters were raised.
        foreach (UIElement mouseInside in MouseInside.AsEnumerable().Reverse())
          RaiseDragLeave(mouseInside);

        RaiseDragDrop(Mouse.DirectlyOver as UIElement);

        // IsDragging and DraggedElement are cleared before DragComplete is raised, so DragComplete
        // handlers already see the drag as finished.
        IsDragging = false;
        DraggedElement = null;

        SetIsDragged(dragTarget, false);

        ILayoutManager layoutMgr = GetLayoutManager(dragTarget);

        var draggableFeedback = layoutMgr as IDraggableFeedback;
        if (draggableFeedback != null)
          draggableFeedback.OnDragComplete(dragTarget);

        RaiseDragComplete(dragTarget);
      }

      // The internal drag state is always reset, whether or not the threshold was crossed. This
      // keeps the next mouse-down from being refused by the IsDraggingInternal check in
      // OnDragStart.
      DraggedElementInternal = null;
      IsDraggingInternal = false;

      ReleaseMouseCapture();

      // BeginDragMove attached the behaviour only for this one drag, so it is removed again here.
      // This must happen after the flag reads above, because Deinitialize clears the data that
      // OnMouseUp looks up.
      if (ImplicitlyInitialized) {
        Deinitialize(dragTarget);
        ImplicitlyInitialized = false;
      }

      return true;
    }

    private static void ReleaseMouseCapture() {
      Mouse.Release();
    }

    /// <summary>
    /// Setting DragHeader on an element makes the element the target and the value its header. Any
    /// earlier setup on the element is removed first, so changing the header replaces the old one
    /// instead of adding another.
    /// </summary>
    private static void OnDragHeaderPropertyChanged(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs e) {
      var uie = (UIElement) dependencyObject;
      if (uie == null)
        return;

      var behaviorData = (DraggableBehaviorData) uie.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty);
      if (behaviorData != null)
        Deinitialize(uie);

      var header = (UIElement) e.NewValue;
      var target = uie;
      UIElement mouseMounter = GetMouseMounter(target);

      if (header != null)
        Initialize(header, target, mouseMounter);
    }

    private static Vector SubtractPoints(Point first, Point second) {
      return new Vector(first.X - second.X,
                        first.Y - second.Y);
    }

    private static Point AddVector(Point point, Vector vector) {
      return new Point(point.X + vector.X,
                       point.Y + vector.Y);
    }

    /// <summary>
    /// Called on each mouse move while the mouse is captured. The element is moved only after the
    /// threshold is crossed, and it is placed at ElementOrigin plus the total offset from
    /// DragStartPoint rather than an offset since the last move. For example, an origin of (10,20)
    /// with the mouse 5,-3 from the start point gives a position of (15,17).
    /// </summary>
    private static bool OnDragMove() {
      if (!IsDraggingInternal)
        return false;

      Point mousePosition = Mouse.HostPoint;

      Vector delta = SubtractPoints(mousePosition, DragStartPoint);

      // Setting this may fire the threshold action, which sets ElementOrigin. That has to happen
      // before SetPosition reads ElementOrigin below.
      bounceHandler.CurrentLength = delta.Length;

      if (bounceHandler.IsThresholdCrossed) {
        ILayoutManager layoutMgr = GetLayoutManager(DraggedElementInternal);

        // With no layout manager, the move is dropped, but the drag itself stays active.
        if (layoutMgr == null)
          return false;

        layoutMgr.SetPosition(DraggedElementInternal, AddVector(ElementOrigin, delta));

        var draggableFeedback = layoutMgr as IDraggableFeedback;
        if (draggableFeedback != null)
          draggableFeedback.OnDragMove(DraggedElementInternal, delta);

        RaiseDragMove(DraggedElementInternal, delta);

        RaiseDragOver(Mouse.DirectlyOver as UIElement);
      }

      return true;
    }

    private static bool IsNonDraggable(DependencyObject source)
    {
      return UIHelper.VisualAncestorsAndSelf(source).Any(x => GetNonDraggable(x));
    }

    /// <summary>
    /// Starts tracking a potential drag. It returns true only when the mouse was captured, and
    /// OnMouseDown uses that result as the Handled value.
    /// </summary>
    private static bool OnDragStart(UIElement dragHeader, DependencyObject originalSource) {
      if (IsDraggingInternal)
        return false;

      // A press on any element marked NonDraggable, or on anything inside such an element, does
      // not start a drag, even when it lies inside the header.
      if (IsNonDraggable(originalSource)) {
        return false;
      }

      var headerElement = (FrameworkElement) dragHeader;
      var padding = GetNonDraggablePadding(headerElement);

      // The header box is shrunk by NonDraggablePadding, so presses in that margin are ignored.
      // For example, a 100x30 header with a padding of 5 on every side leaves a 90x20 area that
      // accepts drags.
      var headerBox = UIHelper.GetHostRelativeBox(headerElement);
      headerBox.X += padding.Left;
      headerBox.Y += padding.Top;
      headerBox.Width -= XamlCore.Utils.MeasureUtil.Width(padding);
      headerBox.Height -= XamlCore.Utils.MeasureUtil.Height(padding);
      
      if (!headerBox.Contains(Mouse.HostPoint)) {
        return false;
      }

      SavedHitTestVisibilityValues.Clear();

      UIElement dragTarget = ((DraggableBehaviorData) dragHeader.GetValue(DraggableBehaviorDataProperty)).Target;
      ILayoutManager layoutMgr = GetLayoutManager(dragTarget);
      UIElement mouseMounter = GetMouseMounter(dragTarget) ?? dragHeader;

      // The drag state is set only after the mouse has been captured. If capture fails, or there
      // is no layout manager, nothing is changed.
      if (layoutMgr == null || !CaptureMouse(mouseMounter))
        return false;

      IsDraggingInternal = true;
      DraggedElementInternal = dragTarget;

      DragStartPoint = Mouse.HostPoint;

      // The threshold work runs here, not at mouse-down: DragStart, IsDragging, DraggedElement,
      // IsDragged and ElementOrigin are set only once the pointer has moved at least the threshold
      // distance from DragStartPoint. A press and release without that movement never raises
      // DragStart, DragDrop or DragComplete.
      bounceHandler = new BounceHandler(() => {
        var draggableFeedback = layoutMgr as IDraggableFeedback;

        if (draggableFeedback != null)
          draggableFeedback.OnDragStart(dragTarget);

        ElementOrigin = layoutMgr.GetPosition(dragTarget);
        IsDragging = true;

        DraggedElement = dragTarget;
        SetIsDragged(dragTarget, true);

        RaiseDragStart(dragTarget);

        foreach (UIElement mouseInside in MouseInside)
          RaiseDragEnter(mouseInside);
      }) {
        // The header's BounceThreshold wins over the target's, and 0 is used when neither is set.
        // Setting CurrentLength to 0 after the threshold crosses it at once when the threshold is
        // 0 or less. For example, a threshold of 0 raises DragStart during OnDragStart, while a
        // threshold of 4 waits until the pointer is at least 4 units away.
        ThresholdLength = GetBounceThreshold(dragHeader) ?? GetBounceThreshold(dragTarget) ?? 0,
        CurrentLength = 0
      };

      return true;
    }

    private static bool CaptureMouse(UIElement element) {
      return Mouse.Capture(element);
    }

    /// <summary>
    /// Here the roles are reversed: the element that owns DragTarget is the header and the value is
    /// the target. A null value only removes the existing setup.
    /// </summary>
    private static void OnDragTargetPropertyChanged(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs e) {
      var uie = (UIElement) dependencyObject;
      if (uie == null)
        return;

      var behaviorData = (DraggableBehaviorData) uie.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty);
      if (behaviorData != null)
        Deinitialize(uie);

      var header = uie;
      var target = (UIElement) e.NewValue;

      if (target != null)
        Initialize(header, target, GetMouseMounter(target));
    }

    /// <summary>
    /// With IsEnabled the element is both its own header and its own target. Setting it to false
    /// only detaches.
    /// </summary>
    private static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject,
                                                   DependencyPropertyChangedEventArgs e) {
      var uie = (UIElement) dependencyObject;
      if (uie == null)
        return;

      FrameworkElement fe = (FrameworkElement) uie;
      fe.InvokeOnLayoutUpdate(Mouse.EnsureGlobalMouseInteractionEnabled);
      var behaviorData = (DraggableBehaviorData) uie.GetValue(Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty);
      if (behaviorData != null)
        Deinitialize(uie);

      if (!(bool) e.NewValue)
        return;

      var item = uie;
      var dragHeader = uie;
      UIElement mouseMounter = GetMouseMounter(dragHeader);

      Initialize(item, dragHeader, mouseMounter);
    }

    private static void OnLostMouseCapture(object sender, MouseEventArgs mouseEventArgs) {
    }

    private static void OnMouseDown(object sender, MouseButtonEventArgs e) {
      var dragHeader = (UIElement) sender;
      var behaviorData = (DraggableBehaviorData) dragHeader.GetValue(DraggableBehaviorDataProperty);
      UIElement dragTarget = behaviorData.Target;

      // A press already handled by another element is ignored unless ProcessHandledEvents is set
      // on either the header or the target.
      if (e.Handled && !GetProcessHandledEvents(dragHeader) && !GetProcessHandledEvents(dragTarget))
        return;

      bool isEventHandled = OnDragStart(dragHeader, (DependencyObject) e.OriginalSource);

      if (GetMarkHandledEvents(dragHeader))
        e.Handled = isEventHandled;
    }

    private static readonly List<UIElement> MouseInside = new List<UIElement>();

    /// <summary>
    /// An element that listens for DragEnter or DragLeave is followed into and out of MouseInside,
    /// once however many handlers it has.
    /// </summary>
    private static void TrackMouseInside(UIElement element) {
      element.MouseEnter -= OnMouseEnter;
      element.MouseEnter += OnMouseEnter;
      element.MouseLeave -= OnMouseLeave;
      element.MouseLeave += OnMouseLeave;
    }

    /// <summary>
    /// MouseInside is kept up to date even when no drag is running, so that the elements already
    /// under the pointer can get DragEnter at the moment the threshold is crossed.
    /// </summary>
    private static void OnMouseEnter(object sender, MouseEventArgs e) {
      UIElement dragTarget = sender as UIElement;

      MouseInside.Add(dragTarget);

      if (!IsDragging)
        return;

      RaiseDragEnter(dragTarget);
    }

    private static void OnMouseLeave(object sender, MouseEventArgs e) {
      UIElement dragTarget = sender as UIElement;

      MouseInside.Remove(dragTarget);

      if (!IsDragging)
        return;

      RaiseDragLeave(dragTarget);
    }

    /// <summary>
    /// A mounter change is applied by rebuilding the whole setup, so that the handler reference
    /// counts move from the old mounter to the new one.
    /// </summary>
    private static void OnMouseMounterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var uie = (UIElement) d;
      var behaviorData = (DraggableBehaviorData) uie.GetValue(DraggableBehaviorDataProperty);

      if (behaviorData == null)
        return;

      UIElement dragHeader = behaviorData.Header;
      UIElement dragTarget = behaviorData.Target;
      UIElement mouseMounter = (UIElement) e.NewValue;

      Deinitialize(uie);
      Initialize(dragHeader, dragTarget, mouseMounter);
    }

    private static void OnMouseMove(object sender, MouseEventArgs e) {
      if (!IsDraggingInternal)
        return;

      OnDragMove();
    }

    private static void OnMouseUp(object sender, MouseButtonEventArgs e) {
      if (!IsDraggingInternal)
        return;

      var behaviorData =
        (DraggableBehaviorData) DraggedElementInternal.GetValue(
                                  Behaviors.DraggableBehavior.DraggableBehavior.DraggableBehaviorDataProperty);

      // The same handled-event rule as for mouse-down. DraggedElementInternal is the target, which
      // carries the shared data.
      if (!GetProcessHandledEvents(behaviorData.Header) && !GetProcessHandledEvents(behaviorData.Target) && e.Handled)
        return;

      var eventHandled = OnDragComplete();

      // Handled is overwritten only when MarkHandledEvents is set on the header, so an event that
      // was already handled can be reset to false.
      if (GetMarkHandledEvents(behaviorData.Header))
        e.Handled = eventHandled;
    }

    private static void SetIsDragged(DependencyObject depObj, bool value) {
      depObj.SetValue(IsDraggedPropertyKey, value);
    }

    private static readonly Dictionary<UIElement, bool> SavedHitTestVisibilityValues = new Dictionary<UIElement, bool>();

    /// <summary>
    /// A null element, or one that is not hit-test visible, receives no drop, enter, leave or over
    /// events.
    /// </summary>
    private static bool SkipDragDropEvent(UIElement element) {
      if (element == null)
        return true;

      return !element.IsHitTestVisible;
    }
  }
}
