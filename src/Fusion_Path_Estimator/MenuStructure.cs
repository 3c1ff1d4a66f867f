/*
 * Defines the application's menu model: the shared button colours, the menu item class with its
 * sub-item variant, the menu enums, and the static file, add-device and help menu arrays. Nested
 * static classes load the base button and overlay bitmaps from pack resources on first use and
 * cache them. Item constructors pass those bitmaps, a state colour and the item's icon to
 * TELLERAButton or TELLERAButton2.CreateImage to pre-compose one bitmap per button state.
 * Constructors that take an event also record the event's localized label in the shared
 * MenuDictionary, and only the first label recorded for an event is kept. The static arrays are
 * built during type initialization, so MenuDictionary and the colour fields have to be declared
 * above them.
 */
using Fusion_Path_Estimator;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Fusion_Path_Estimator.MenuStructure;


namespace Fusion_Path_Estimator
{
    /// <summary>
    /// Static state and nested types only; nothing here needs an instance. Static fields initialize
    /// in textual order, so every field that the item constructors read (colours, MenuDictionary)
    /// must stay above the static menu arrays further down.
    /// </summary>
    public class MenuStructure
    {
        /// <summary>
        /// Item constructors read these colours while the static menu arrays are being built, so
        /// they must be initialized first, which their position above those arrays ensures.
        /// ClickedButtonColour has the same RGB value as LightGreyButtonColour, but the two are
        /// separate fields and can be changed independently.
        /// </summary>
        public static Color RedButtonColour        = Color.FromRgb(250, 24, 12);
        public static Color BlueButtonColour        = Color.FromRgb(0, 114, 255);
        public static Color CurrentBlueButtonColour = Color.FromRgb(4, 103, 160);
        public static Color GreyButtonColour        = Color.FromRgb(123, 123, 123);
        public static Color LightGreyButtonColour   = Color.FromRgb(254, 254, 254);
        public static Color ClickedButtonColour     = Color.FromRgb(254, 254, 254);

        /// <summary>
        /// Maps each event to the localized label resolved when its first item was constructed.
        /// Constructors check ContainsKey before Add, so a second item with the same event keeps
        /// the first label instead of throwing. Because the lookup happens at construction, entries
        /// do not follow a later UI culture change, unlike the Description getter. This field must
        /// stay above the static menu arrays, whose constructors add to it during type
        /// initialization.
        /// </summary>
        public static Dictionary<MenuEvents, string> MenuDictionary = new Dictionary<MenuEvents, string>();

        /// <summary>
        /// A menu node. Description holds a resource key, Sublevel holds the child nodes,
        /// ClickedEvent is the event raised on click, and the six The*Button fields hold
        /// pre-composed bitmaps for each visual state. Which of these fields are filled depends on
        /// the constructor or SetupMenuItem overload used, and several overloads leave the state
        /// bitmaps null.
        /// </summary>
        public class TELLERAMenuItem
        {
            /// <summary>
            /// Lazy cache of the base button bitmap used by TELLERAMenuItem's image-taking
            /// constructor. The bitmap is loaded once and then shared by every item that uses it.
            /// </summary>
            public static class Img_Button1
            {
                /// <summary>
                /// Both GetImage overloads read and fill this one field. Once either overload has
                /// loaded a bitmap, every later call returns that same bitmap, whatever ButtonType
                /// is passed.
                /// </summary>
                public static BitmapImage TheImage = null;
                public static BitmapImage GetImage()
                {
                    // Loads on the first call only; every later call returns the cached instance
                    // without touching the resource again.
                    if (TheImage == null)
                    {
                        TheImage = new BitmapImage(new Uri(@"pack://application:,,,/graphics\Buttons\button1.png")); 
                    }
                    return (TheImage);
                }
                /// <summary>
                /// Chooses the resource by ButtonType only while the cache is still empty. After
                /// that the argument has no effect, because the null check skips the switch.
                /// </summary>
                public static BitmapImage GetImage(ButtonType theType)
                {
                    if (null == TheImage)
                    {
                        // Any type other than Type1 or Type2, such as Type3, matches no case. The
                        // cache then stays null and the method returns null.
                        switch (theType)
                        {
                            case ButtonType.Type1:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button1.png"));
                                break;
                            case ButtonType.Type2:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Start Buttons/startbutton1.png"));
                                break;
                            default:
                                break;
                        }
                    }
                    return (TheImage);
                }

            }
            /// <summary>
            /// Base button bitmap for the Img_Button2 family. TELLERAMenuItem's event and tab
            /// constructors and every TELLERASubMenuItem constructor use it. It follows the same
            /// lazy, type-insensitive caching as Img_Button1.
            /// </summary>
            public static class Img_Button2
            {
                public static BitmapImage TheImage = null;
                public static BitmapImage GetImage()
                {
                    if (TheImage == null)
                    {
                        TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button2.png"));
                    }
                    return (TheImage);
                }
                public static BitmapImage GetImage(ButtonType theType)
                {
                    if (null == TheImage)
                    {
                        switch (theType)
                        {
                            case ButtonType.Type1:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button2.png"));
                                break;
                            case ButtonType.Type2:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Start Buttons/startbutton1.png"));
                                break;
                            default:
                                break;
                        }
                    }
                    return (TheImage);
                }
            }

            /// <summary>
            /// Overlay that Img_Button1 items use for their normal, highlighted and greyed-out
            /// states. It is cached in the same way as the base image.
            /// </summary>
            public static class Img_Button1_overlay1
            {
                public static BitmapImage TheImage = null;
                public static BitmapImage GetImage()
                {
                    if (TheImage == null)
                    {
                        TheImage = new BitmapImage(new Uri(@"pack://application:,,,/graphics\Buttons\button1_overlay1.png"));
                    }
                    return (TheImage);
                }
                public static BitmapImage GetImage(ButtonType theType)
                {
                    if (null == TheImage)
                    {
                        switch (theType)
                        {
                            case ButtonType.Type1:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button1_overlay1.png"));
                                break;
                            case ButtonType.Type2:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Start Buttons/startbutton_overlay1.png"));
                                break;
                            default:
                                break;
                        }
                    }
                    return (TheImage);
                }


            }
            /// <summary>
            /// Overlay that Img_Button1 items use for their selected and depressed states.
            /// </summary>
            public static class Img_Button1_overlay2
            {
                public static BitmapImage TheImage = null;
                public static BitmapImage GetImage()
                {
                    if (TheImage == null)
                    {
                        TheImage = new BitmapImage(new Uri(@"pack://application:,,,/graphics\Buttons\button1_overlay2.png"));
                    }
                    return (TheImage);
                }
                public static BitmapImage GetImage(ButtonType theType)
                {
                    if (null == TheImage)
                    {
                        switch (theType)
                        {
                            case ButtonType.Type1:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button1_overlay2.png"));
                                break;
                            case ButtonType.Type2:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Start Buttons/startbutton_overlay2.png"));
                                break;
                            default:
                                break;
                        }
                    }
                    return (TheImage);
                }

            }

            /// <summary>
            /// Overlay that Img_Button2 items use for their normal, highlighted and greyed-out
            /// states.
            /// </summary>
            public static class Img_Button2_overlay1
            {
                public static BitmapImage TheImage = null;

                public static BitmapImage GetImage()
                {
                    if (TheImage == null)
                    {
                        TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button2_overlay1.png"));
                    }
                    return (TheImage);
                }
                public static BitmapImage GetImage(ButtonType theType)
                {
                    if (null == TheImage)
                    {
                        switch (theType)
                        {
                            case ButtonType.Type1:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button2_overlay1.png"));
                                break;
                            case ButtonType.Type2:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Start Buttons/startbutton_overlay1.png"));
                                break;
                            default:
                                break;
                        }
                    }
                    return (TheImage);
                }

            }

            /// <summary>
            /// Overlay that Img_Button2 items use for their selected and depressed states. The
            /// square sub-menu constructor also takes it directly, uncomposed, as the highlight
            /// bitmap.
            /// </summary>
            public static class Img_Button2_overlay2
            {
                public static BitmapImage TheImage = null;
                public static BitmapImage GetImage()
                {
                    if (TheImage == null)
                    {
                        TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button2_overlay2_100.png"));
                    }
                    return (TheImage);
                }
                public static BitmapImage GetImage(ButtonType theType)
                {
                    if (null == TheImage)
                    {
                        switch (theType)
                        {
                            case ButtonType.Type1:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Buttons/button2_overlay2_100.png"));
                                break;
                            case ButtonType.Type2:
                                TheImage = new BitmapImage(new Uri(@"pack://application:,,,/Graphics/Start Buttons/startbutton_overlay2.png"));
                                break;
                            default:
                                break;
                        }
                    }
                    return (TheImage);
                }

            }
            
            /// <summary>
            /// Holds the resource key, not the displayed text. The text is looked up each time the
            /// Description getter runs.
            /// </summary>
            string _Description = null;
            public string Description
            {
                get
                {
                    // When no key has been set, the getter returns an empty string. When a key is
                    // set, the result of ResourceManager.GetString is returned as it is, which is
                    // null if the resource has no entry under that key.
                    string s = "";

                    if (_Description != null)
                    {
                        // The lookup uses the current UI culture at the moment of the call, so the
                        // label follows culture changes made after construction.
                        s = Properties.Resources.ResourceManager.GetString(_Description);
                    }
                    return (s);
                }
                set
                {
                    _Description = value;
                }
            }
            public BitmapImage Image;
            public string ImageFileName;
            public TELLERAMenuItem[] Sublevel;
            public bool IsSubLevelATab;
            public Type MenuType;
            protected string TabText;
            public MenuLevelIndex LastSelectedIndex;
            public BitmapImage TheButton;
            public BitmapImage TheHighLiteButton;
            public BitmapImage TheDepressedButton;
            public BitmapImage TheSelectedButton;
            public BitmapImage TheGreyedOutButton;
            public BitmapImage TheHighLitedSelectedButton;
            public MenuEvents ClickedEvent;
            /// <summary>
            /// Explicit enable flag; it defaults to true. Its setter only stores the value, and the
            /// Enabled getter combines it with the event, panel type and children.
            /// </summary>
            bool _Enabled=true;
            /// <summary>
            /// An item whose flag is false is always disabled. Otherwise it counts as enabled if it
            /// has an event or a panel type. Constructors that set MenuType to
            /// MenuPanelLevel3Standard therefore make Enabled equal the flag alone.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    if (!_Enabled)
                    {
                        return (false);
                    }
                    // This branch is reached only when the item has neither an event nor a panel
                    // type. In that case the item is enabled only through its direct children.
                    if ((MenuEvents.None == ClickedEvent) && (null == MenuType))
                    {
                        if (Sublevel != null)
                        {
                            if (Sublevel.Length > 0)
                            {
                                // The search looks one level deep. For example, children with
                                // events None and SaveConfig make the parent enabled, while a
                                // child that is None itself but has enabled grandchildren does
                                // not.
                                foreach (var temp in Sublevel)
                                {
                                    if (MenuEvents.None != temp.ClickedEvent)
                                    {
                                        return (true);
                                    }
                                }
                            }
                        }
                        // A null or empty Sublevel, or children that all have None, leaves the
                        // item disabled.
                        return (false);
                    }
                    return (true);
                }
                set
                {
                    _Enabled = value;
                }
            }
            /// <summary>
            /// Leaves every field at its default: ClickedEvent None, MenuType null, Sublevel null.
            /// Enabled therefore reads false until a SetupMenuItem overload fills the fields. The
            /// TELLERASubMenuItem constructors depend on this constructor and then call
            /// SetupMenuItem.
            /// </summary>
            public TELLERAMenuItem() { }
            /// <summary>
            /// Delegates to the two-argument SetupMenuItem, which also nulls all six state bitmaps.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel)
            {
                this.SetupMenuItem(Description, Sublevel);
            }
            /// <summary>
            /// The panel type comes from the caller, and it is the only constructor here that can
            /// leave MenuType null. TheDepressedButton, TheGreyedOutButton and
            /// TheHighLitedSelectedButton are never assigned here, so they stay null.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel, Type NewPanelType)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = NewPanelType;
                TheButton = null;
                TheHighLiteButton = null;
                TheSelectedButton = null;
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// Composes all six state bitmaps from the Img_Button1 family with the supplied icon.
            /// Image is assigned before the CreateImage calls because each call passes Image as the
            /// icon.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel, BitmapImage image, MenuEvents Event)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = image;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);

                // Normal and highlighted states differ only in colour: grey for the normal state,
                // BlueButtonColour for both highlighted states. All three use the first overlay.
                TheButton = TELLERAButton.CreateImage(GreyButtonColour, Img_Button1.GetImage(), Img_Button1_overlay1.GetImage(), Image, new Color(), 255);
                TheHighLiteButton = TELLERAButton.CreateImage(BlueButtonColour, Img_Button1.GetImage(), Img_Button1_overlay1.GetImage(), Image, new Color(), 255);
                TheHighLitedSelectedButton = TELLERAButton.CreateImage(BlueButtonColour, Img_Button1.GetImage(), Img_Button1_overlay1.GetImage(), Image, new Color(), 255);
                // The selected state uses an inline dark red rather than RedButtonColour, together
                // with the second overlay. Changing RedButtonColour therefore does not affect it.
                TheSelectedButton = TELLERAButton.CreateImage(Color.FromRgb(163, 0, 1), Img_Button1.GetImage(), Img_Button1_overlay2.GetImage(), Image, new Color(), 255);
                TheDepressedButton = TELLERAButton.CreateImage(ClickedButtonColour, Img_Button1.GetImage(), Img_Button1_overlay2.GetImage(), Image, new Color(), 255);
                // The greyed-out state repeats the normal-state arguments except for the last two.
                // The byte works out as (byte)(255 * 0.3) = (byte)76.5 = 76, because the cast
                // truncates the fraction.
                TheGreyedOutButton = TELLERAButton.CreateImage(GreyButtonColour, Img_Button1.GetImage(), Img_Button1_overlay1.GetImage(), Image, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3));
                ClickedEvent = Event;
            }
            /// <summary>
            /// Delegates to the image-name SetupMenuItem, which loads ImageName as an absolute URI.
            /// That overload assigns no state bitmaps, so they keep their null defaults.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName)
            {
                this.SetupMenuItem(Description, Sublevel, ImageName);
            }
            /// <summary>
            /// Composes all six states from the Img_Button2 family, records the label under Event,
            /// and sets MenuType to the standard panel. As a result, Enabled ends up equal to the
            /// enabled argument.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName, MenuEvents Event, bool enabled)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = ImageName;
                this.Enabled = enabled;
                // The label is resolved from the resource key now, not from the Description
                // property, which stores only the key. An event that is already present keeps its
                // earlier label.
                if (!MenuDictionary.ContainsKey(Event))
                {
                    MenuDictionary.Add(Event, Properties.Resources.ResourceManager.GetString(Description));
                }
                // An empty name gives a null icon. A null name throws here, because Length is read
                // before any check.
                if (ImageName.Length > 0)
                {
                    // The name must be an absolute URI, as in the pack URIs used in
                    // add_devices_menu_items; a relative or malformed string makes the Uri
                    // constructor throw.
                    Image = new BitmapImage(new Uri(ImageFileName));
                    TheButton = TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                }
                else
                {
                    Image = null;
                    TheButton = TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                }
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                // Standard panel type, so the Enabled getter does not consult Sublevel for this
                // item.
                MenuType = typeof(MenuPanelLevel3Standard);

                TheHighLiteButton = TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                TheHighLitedSelectedButton = TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                // Selected uses the dark red with overlay 2 and depressed uses ClickedButtonColour
                // with overlay 2, mirroring the Img_Button1 constructor but on the Img_Button2
                // base.
                TheSelectedButton = TELLERAButton.CreateImage(Color.FromRgb(163, 0, 1), Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), Image, new Color(), 255);
                TheDepressedButton = TELLERAButton.CreateImage(ClickedButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), Image, new Color(), 255);
                TheGreyedOutButton = TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3));
                ClickedEvent = Event;
            }
            /// <summary>
            /// Composes through TELLERAButton2 rather than TELLERAButton. There is no empty-name branch
            /// here, so ImageName must be an absolute URI or the constructor throws. ClickedEvent
            /// stays None.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName, bool TabIsASubLevel)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = ImageName;
                Image = new BitmapImage(new Uri(ImageFileName));
                IsSubLevelATab = TabIsASubLevel;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                TheButton = TELLERAButton2.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                TheHighLiteButton = TELLERAButton2.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                TheHighLitedSelectedButton = TELLERAButton2.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, new Color(), 255);
                TheSelectedButton = TELLERAButton2.CreateImage(Color.FromRgb(163, 0, 1), Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), Image, new Color(), 255);
                TheDepressedButton = TELLERAButton2.CreateImage(ClickedButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), Image, new Color(), 255);
                TheGreyedOutButton = TELLERAButton2.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), Image, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3));
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// Sets no icon and no bitmaps. TheDepressedButton and TheHighLitedSelectedButton are
            /// not assigned and so keep their null defaults.
            /// </summary>
            public TELLERAMenuItem(string Description, TELLERAMenuItem[] Sublevel, bool TabIsASubLevel)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = TabIsASubLevel;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                TheButton = null;
                TheHighLiteButton = null;
                TheSelectedButton = null;
                TheGreyedOutButton = null;
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// Of all the constructors, only this one sets TabText to a caller-supplied value; the
            /// others set it to an empty string. The string parameters are ordered Description then
            /// TabText, so swapping them compiles but stores the wrong text.
            /// </summary>
            public TELLERAMenuItem(string Description, string TabText, TELLERAMenuItem[] Sublevel)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                this.TabText = TabText;
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                TheButton = null;
                TheHighLiteButton = null;
                TheSelectedButton = null;
                TheGreyedOutButton = null;
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// Resets every field, including all six state bitmaps, which makes it usable to clear
            /// an item that was previously set up with images.
            /// </summary>
            public void SetupMenuItem(string Description, TELLERAMenuItem[] Sublevel)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                TheButton = null;
                TheHighLiteButton = null;
                TheSelectedButton = null;
                TheDepressedButton = null;
                TheHighLitedSelectedButton = null;
                TheGreyedOutButton = null;
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// The int parameter is ignored. Unlike the two-argument overload, this one leaves any
            /// existing state bitmaps untouched and clears only the icon, texts and event.
            /// </summary>
            public void SetupMenuItem(string Description, TELLERAMenuItem[] Sublevel, int a)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// Same as the previous overload but keeps the supplied event, which makes the item
            /// enabled through the Enabled getter as long as its flag is true. State bitmaps are
            /// left as they were.
            /// </summary>
            public void SetupMenuItem(string Description, TELLERAMenuItem[] Sublevel, MenuEvents TheEvent)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                ClickedEvent = TheEvent;
            }

            /// <summary>
            /// A disabled item gets an empty resource key instead of Description. Callers that want
            /// the real label in MenuDictionary must register it before calling this, as the
            /// TELLERASubMenuItem constructors do.
            /// </summary>
            public void SetupMenuItem(string Description, TELLERAMenuItem[] Sublevel, MenuEvents TheEvent, bool enabled)
            {
                if (enabled)
                {
                    this.Description = Description;
                }
                else
                {
                    this.Description = "";
                }
                this.Sublevel = Sublevel;
                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                // With MenuType set here, the Enabled getter returns the stored flag directly, so
                // the enabled argument alone decides whether the item is enabled.
                MenuType = typeof(MenuPanelLevel3Standard);
                this.Enabled = enabled;
                ClickedEvent = TheEvent;
            }
            /// <summary>
            /// Loads ImageName immediately and assigns no state bitmaps. An empty or relative name
            /// makes the Uri constructor throw, and so does a null name.
            /// </summary>
            public void SetupMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;
                ImageFileName = ImageName;
                Image = new BitmapImage(new Uri(ImageFileName));
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                MenuType = typeof(MenuPanelLevel3Standard);
                ClickedEvent = MenuEvents.None;
            }

            /// <summary>
            /// Stores caller-built state bitmaps in the order Button, HighLite, Selected,
            /// HighLitedSelected, Depressed, GreyedOut, and takes the panel type from the caller.
            /// It clears Image and ClickedEvent, so callers that want either set must assign it
            /// after this call.
            /// </summary>
            public void SetupMenuItem(BitmapImage Button, BitmapImage HighLite, BitmapImage Selected, BitmapImage HighLitedSelected, BitmapImage Depressed, BitmapImage GreyedOut, string Description, TELLERAMenuItem[] Sublevel, Type NewPanelType)
            {
                this.Description = Description;
                this.Sublevel = Sublevel;

                ImageFileName = "";
                Image = null;
                IsSubLevelATab = false;
                TabText = "";
                LastSelectedIndex = MenuLevelIndex.MenuIndex_0;
                // A null NewPanelType together with the None event below makes Enabled depend on
                // the children.
                MenuType = NewPanelType;
                TheButton = Button;
                TheHighLiteButton = HighLite;
                TheSelectedButton = Selected;
                TheDepressedButton = Depressed;
                TheGreyedOutButton = GreyedOut;
                TheHighLitedSelectedButton = HighLitedSelected;
                ClickedEvent = MenuEvents.None;
            }
            /// <summary>
            /// Besides setting the event, this forces the flag back to true, so it re-enables an
            /// item that was constructed or set as disabled.
            /// </summary>
            public void SetEvent(MenuEvents Event)
            {
                ClickedEvent = Event;
                Enabled = true;
            }
            /// <summary>
            /// Returns the stored event without any enabled check; callers decide whether a
            /// disabled item's click is acted on.
            /// </summary>
            public MenuEvents Clicked()
            {
                return (ClickedEvent);
            }
        }

        /// <summary>
        /// Sub-menu variant. Every constructor first runs the parameterless base constructor, then
        /// calls a SetupMenuItem overload, then restores any fields that overload cleared.
        /// </summary>
        public class TELLERASubMenuItem : TELLERAMenuItem
        {
            /// <summary>
            /// Builds Img_Button2 state bitmaps with no icon. In this class selected is grey and
            /// highlighted-selected is blue, both on overlay 2, instead of the dark red used by
            /// TELLERAMenuItem.
            /// </summary>
            public TELLERASubMenuItem(string Description, TELLERAMenuItem[] Sublevel, Type NewPanelType)
            {
                // The arguments map positionally as follows: grey/overlay1 is the normal state,
                // blue/overlay1 the highlight, grey/overlay2 the selected state, blue/overlay2 the
                // highlighted-selected state, the clicked colour with overlay2 the depressed
                // state, and grey/overlay1 with black and 76 the greyed-out state.
                SetupMenuItem(
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), null, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), null, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), null, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), null, new Color(), 255),
                    TELLERAButton.CreateImage(ClickedButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), null, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), null, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3)),
                    Description, Sublevel, NewPanelType);
            }
            /// <summary>
            /// Same bitmaps as the previous constructor, but with an optional icon composed into
            /// each state.
            /// </summary>
            public TELLERASubMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName, Type NewPanelType)
            {
                BitmapImage icon = null;
                // An empty name means no icon. A null name passes this check and then makes the
                // Uri constructor throw.
                if (ImageName != "")
                {
                    icon = new BitmapImage(new Uri(ImageName));
                }
                SetupMenuItem(
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(ClickedButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3)),
                    Description, Sublevel, NewPanelType);
                // Must come after SetupMenuItem, which sets Image to null; assigning it earlier
                // would lose the icon.
                Image = icon;
            }
            /// <summary>
            /// Identical to the previous constructor except that the parameter order differs,
            /// letting callers pass the panel type before the image name.
            /// </summary>
            public TELLERASubMenuItem(string Description, TELLERAMenuItem[] Sublevel, Type NewPanelType, string ImageName)
            {
                BitmapImage icon = null;
                if (ImageName != "")
                {
                    icon = new BitmapImage(new Uri(ImageName));
                }
                SetupMenuItem(
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(ClickedButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3)),
                    Description, Sublevel, NewPanelType);
                Image = icon;
            }
            /// <summary>
            /// Combines the composed state bitmaps with an event and an enable flag, and records
            /// the label.
            /// </summary>
            public TELLERASubMenuItem(string Description, TELLERAMenuItem[] Sublevel, Type NewPanelType, string ImageName, MenuEvents Event, bool enabled)
            {
                BitmapImage icon = null;
                if (ImageName != "")
                {
                    icon = new BitmapImage(new Uri(ImageName));
                }
                // The dictionary entry is added before SetupMenuItem runs. Enabled and
                // ClickedEvent are applied afterwards, because SetupMenuItem resets ClickedEvent
                // to None.
                if (!MenuDictionary.ContainsKey(Event))
                {
                    MenuDictionary.Add(Event, Properties.Resources.ResourceManager.GetString(Description));
                }
                SetupMenuItem(
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(BlueButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(ClickedButtonColour, Img_Button2.GetImage(), Img_Button2_overlay2.GetImage(), icon, new Color(), 255),
                    TELLERAButton.CreateImage(GreyButtonColour, Img_Button2.GetImage(), Img_Button2_overlay1.GetImage(), icon, Color.FromRgb(0, 0, 0), (byte)(255 * 0.3)),
                    Description, Sublevel, NewPanelType);
                // These three assignments must stay after SetupMenuItem. Moving them above it
                // would leave the item with no event and no icon. The Enabled setter only stores
                // the flag, so its position relative to the other two does not matter.
                this.Enabled = enabled;
                Image = icon;
                ClickedEvent = Event;
            }
            /// <summary>
            /// Uses the four-argument SetupMenuItem, so no state bitmaps are composed. The file and
            /// help menu arrays are built with this constructor.
            /// </summary>
            public TELLERASubMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName, MenuEvents Event, bool enabled)
            {
                BitmapImage icon = null;
                if (ImageName != "")
                {
                    icon = new BitmapImage(new Uri(ImageName));
                }
                if (!MenuDictionary.ContainsKey(Event))
                {
                    MenuDictionary.Add(Event, Properties.Resources.ResourceManager.GetString(Description));
                }
                SetupMenuItem(Description, Sublevel, Event, enabled);
                // SetupMenuItem sets Image to null and ImageFileName to an empty string, so both
                // are restored here from the caller's values.
                Image = icon;
                ImageFileName = ImageName;
            }
            /// <summary>
            /// Same as the previous constructor, with an optional square highlight.
            /// </summary>
            public TELLERASubMenuItem(string Description, TELLERAMenuItem[] Sublevel, string ImageName, MenuEvents Event, bool enabled, bool IsSquare)
            {
                BitmapImage icon = null;
                if (ImageName != "")
                {
                    icon = new BitmapImage(new Uri(ImageName));
                }
                if (!MenuDictionary.ContainsKey(Event))
                {
                    MenuDictionary.Add(Event, Properties.Resources.ResourceManager.GetString(Description));
                }
                SetupMenuItem(Description, Sublevel, Event, enabled);
                // Takes the highlight image from Img_Button2_overlay2 instead of
                // composing one. All other state images stay null.
                if (IsSquare)
                {
                    TheHighLiteButton = Img_Button2_overlay2.GetImage();
                }
                Image = icon;
                ImageFileName = ImageName;
            }
        }

        /// <summary>
        /// Numbered 0 to 15 by implicit increments from MenuIndex_0. Every constructor and setup
        /// overload resets LastSelectedIndex to MenuIndex_0.
        /// </summary>
        public enum MenuLevelIndex : int
        {
            MenuIndex_0= 0,
            MenuIndex_1,
            MenuIndex_2,
            MenuIndex_3,
            MenuIndex_4,
            MenuIndex_5,
            MenuIndex_6,
            MenuIndex_7,
            MenuIndex_8,
            MenuIndex_9,
            MenuIndex_10,
            MenuIndex_11,
            MenuIndex_12,
            MenuIndex_13,
            MenuIndex_14,
            MenuIndex_15,
        }
        /// <summary>
        /// Members after None take implicitly sequential values. Inserting or removing a member
        /// therefore shifts the integer value of every member after it, including TestLoginResults
        /// at the end. That matters wherever these values are cast or stored as integers.
        /// </summary>
        public enum MenuEvents : int
        {
            /// <summary>
            /// Zero is the default for an unassigned field, so an item whose event was never set
            /// reads as None. The Enabled getter treats None as having no action.
            /// </summary>
            None = 0,
            AboutTool,
            AddCallPoint,
            AddCallPointInfo,
            AddDualDetector,
            AddDualDetectorDefault,
            AddCombinedSounderDetector,
            AddCombinedSounderDetectorDefault,
            AddCombinedSounderDetectorWithBeacon,
            AddCombinedSounderDetectorWithBeaconDefault,
            AddInformationDevice,
            AddInfoSounderWithBeacon,
            AddDualIOUnit,
            AddDualIOUnitDefault,
            AddDualIOUnitInfo,
            AddRadioLoopModule,
            AddRemoteIndicator,
            AddDoorControl,
            AddSmartDoorDefault,
            AddSounder,
            AddSounderDefault,
            AddSounderWithBeacon,
            AddSounderWithBeaconDefault,
            AddDevices,
            ApplicationStarted,
            ApplicationStopped,


            BeaconLuminosity,




            Cancel,

            ChannelScan,




            CompareBackupPaths,
            CompareConfig,
            CompareSignals,
            CompareStatus,
            ConfigProjectAutoSave,
            ConfigureFloors,
            ConfigureGPRS,
            ConfigureSiteData,
            ConnectCIE,
            ConnectedToCIE,
            ConnectGPRS,
            ConnectionSetup,
            ConnectToCIEWizard,
            ContractTree,

            CopyNewConfig,
            DeleteDevice,
            DeselectAllDevices,
            DeviceDisablement,
            DisconnectCIE,
            DisconnectGPRS,

            EditArcOptions,
            EditCurrentUserProfiles,
            EditDevice,
            EditGroups,
            EditZones,
            EmptyNewConfig,
            ExitDiffTool,
            ExpandTree,
            ExportConfig,

            FetchBackupPaths,
            FetchEventLogs,

            FilterCallPoint,
            FilterCombinedSounderDetector,
            FilterCombinedSounderDetectorWithBeacon,
            FilterCombinedSounderDetectorWithRedBeacon,
            FilterConnectionEvents,
            FilterDualAuxiliaryOutputModule,
            FilterDualDetector,
            FilterEventLogs,
            FilterInformationDevice,
            FilterInfoSounderWithBeacon,
            FilterIOUnit,
            FilterRangeExtender,
            FilterRemoteIndicator,
            FilterSmartDoor,
            FilterSounder,
            FilterSounderWithBeacon,
            FilterSounderWithRedBeacon,
            FilterWhiteCallPoint,

            FindProject,

            GetBackupPaths,
            GetDateFormat,
            GetDST,
            GetTimeDate,
            GetUserName,
            GotoFirst,
            GotoHome,
            GotoLast,
            GotoNext,
            GotoPrior,
            GroupDisablement,

            ImportConfig,
            ImportGraphicsImage,

            LiveSignalMode,
            LoadBackupPaths,

            LoadChanScan,
            LoadConfig,

            LoadEventLogs,
            LoadProject,
            LoadSignals,
            LoadStatus,
            Login,
            NewConfig,
            NewProject,

            Ok,


            PanelDisablement,
            PanelTest,


            PathEstimation,
            PathEstimationLinkBudget,
            PathEstimationNew,


            PrintBackupPaths,
            PrintBOMReport,
            PrintChanScan,
            PrintConfig,
            PrintCurrentResourceStrings,
            PrintDifferences,
            PrintEventLogs,
            PrintSignals,
            PrintStatus,
            RangeEstimation,
            ReadConfigFromPanel,
            RefreshBackupPaths,
            RefreshDisablementStatus,

            SaveBackupPaths,
            SaveBOMReport,
            SaveChanScan,
            SaveConfig,
            SaveConfigAs,
            SaveEventLogs,
            SavePlanView,

            SaveProject,
            SaveProjectAs,
            SaveSignals,
            SaveStatus,
            SearchForCIEs,
            SearchNext,
            SearchPrior,
            SearchTree,
            SelectDevices,
            SetDateFormat,

            SetDeviceDefaults,
            SetDST,
            SetTimeDate,
            SetUserName,

            ShowAllUserRegistrations,
            ShowBOM,
            ShowConnectionHistory,
            ShowDetectionRange,
            ShowGridView,
            ShowHeatRange,
            ShowHelp,
            ShowHideDeviceTypes,
            ShowIsometricView,
            ShowMatrixView,
            ShowPlanView,
            ShowSmokeRange,
            ShowTreeView,
            ShowUserRegistration,
            ShutdownSystem,

            SignalMonitor,

            SoundPressureLevel,

            StartStopChanScan,
            StatusMonitor,
            SystemConfiguration,
            SystemDiagnostics,
            SystemOperation,
            SystemSettings,
            TestCommand,
            TestValidateFirmware,
            TimeoutCIE,
            TimeoutCIEin1,
            ToggleCommsDiagnosticsEnable,
            ToggleCommsDiagnosticsDisable,
            ToggleCommsDiagnosticsClearLog,
            ToggleGraphicsImage,
            UpdateDailyMax,

            UpdateDeviceStatus,
            UpdateSignals,
            UpdateView,
            UpgradeCIEFirmware,
            UpgradeCIEFirmwareContinue,

            UserInterfaceViewer,

            ViewByRangeExtenderCIE,
            ViewCurrentEventStrings,
            ViewCurrentFirmware,
            ViewCurrentMoreTextStrings,
            ViewCurrentResourceStrings,
            ViewEventLog,
            VisualDiffTool,
            WalkTest,
            WizardNewConfig,
            WriteConfigToPanel,
            ZoneDisablement,
            TestLoginResults

        }
        /// <summary>
        /// Only Type1 and Type2 select images in the GetImage overloads. Type3 matches no case.
        /// </summary>
        public enum ButtonType : int
        {
            Type1 = 0,
            Type2,
            Type3
        }
        /// <summary>
        /// Returns the same array instance on every call. The readonly modifier fixes only the
        /// reference, so changing an element through this property changes it for every other
        /// caller.
        /// </summary>
        public static TELLERAMenuItem[] FileMenuItems
        {
            get
            {
                return (file_menu_items);
            }
        }

        /// <summary>
        /// Each entry uses the five-argument TELLERAMenuItem constructor, so it gets the composed
        /// Img_Button2 state bitmaps, a standard panel type and a MenuDictionary label. These
        /// constructors run during MenuStructure's type initialization, when the colour fields and
        /// MenuDictionary above have already been set. Every event in the list is distinct, so each
        /// one adds its own dictionary entry.
        /// </summary>
        private static readonly TELLERAMenuItem[] add_devices_menu_items = {
                    new TELLERAMenuItem("Device_RLM_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-RLM.png", MenuEvents.AddRadioLoopModule, true),
        	        new TELLERAMenuItem("Device_Callpoint_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-CallPoint.png", MenuEvents.AddCallPoint, true),
                    new TELLERAMenuItem("Device_Detector_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-Smoke-Detector.png", MenuEvents.AddDualDetector, true),
        	        new TELLERAMenuItem("Device_Combined_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-Combined-Sounder-Detector.png", MenuEvents.AddCombinedSounderDetector, true),
        	        new TELLERAMenuItem("Device_Sounder_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-Sounder.png", MenuEvents.AddSounder, true),
        	        new TELLERAMenuItem("Device_IO_Unit_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-Dual-IO-Unit.png", MenuEvents.AddDualIOUnit, true),
                    new TELLERAMenuItem("Device_RemoteIndicator_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-Remote-Indicator.png", MenuEvents.AddRemoteIndicator, true),
                    new TELLERAMenuItem("Device_Door_Control_Name", null, @"pack://application:,,,/graphics/DeviceIcons/Menu-Door-Control.png", MenuEvents.AddDoorControl, true)
                };

        /// <summary>
        /// Returns the same shared add-device array, so changes to its elements are seen by every
        /// caller.
        /// </summary>
        public static TELLERAMenuItem[] AllDevicesMenuItems
        {
            get
            {
                return (add_devices_menu_items);
            }
        }

        /// <summary>
        /// Returns the shared help array, which holds a single item.
        /// </summary>
        public static TELLERAMenuItem[] HelpMenuItems
        {
            get
            {
                return (help_menu_items);
            }
        }

        /// <summary>
        /// These entries use the TELLERASubMenuItem overload that calls the four-argument
        /// SetupMenuItem. That overload composes no button images, so TheButton and the other state
        /// images stay null and only the icon is kept.
        /// </summary>
        private static readonly TELLERAMenuItem[] file_menu_items = {
            new TELLERASubMenuItem("SubMenuItem_NewConfiguration",   null, @"pack://application:,,,/graphics/MenuIcons/New_Config.png", MenuEvents.NewConfig, true),
            new TELLERASubMenuItem("SubMenuItem_OpenConfiguration",  null, @"pack://application:,,,/graphics/MenuIcons/Open_Config.png", MenuEvents.LoadConfig, true),
            new TELLERASubMenuItem("SubMenuItem_SaveConfiguration",  null, @"pack://application:,,,/graphics/MenuIcons/Save_Config2.png", MenuEvents.SaveConfig, true),
            new TELLERASubMenuItem("SubMenuItem_SaveConfigurationAs",null, @"pack://application:,,,/graphics/MenuIcons/Save_ConfigAs.png", MenuEvents.SaveConfigAs, true),
            new TELLERASubMenuItem("SubMenuItem_ExportConfig",       null, @"pack://application:,,,/graphics/MenuIcons/Export_Config.png", MenuEvents.ExportConfig, true),
            new TELLERASubMenuItem("SubMenuItem_PrintConfiguration", null, @"pack://application:,,,/graphics/MenuIcons/Print_Config.png", MenuEvents.PrintConfig, true),
            new TELLERASubMenuItem("SubMenu1_6_9",        null, @"pack://application:,,,/graphics/MenuIcons/About_Tool.png", MenuEvents.AboutTool, true)};


        /// <summary>
        /// A single item registered under ShowHelp; its icon is loaded from the Buttons resource
        /// folder rather than from MenuIcons.
        /// </summary>
        private static readonly TELLERAMenuItem[] help_menu_items = {
            new TELLERASubMenuItem("TopForm_HelpButton", null, @"pack://application:,,,/graphics/Buttons/helpbutton_questionmark.png", MenuEvents.ShowHelp, true)
                };

    }



}
