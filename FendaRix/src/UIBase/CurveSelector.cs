/*
 * Builds one selectable entry per gain output channel of the active device, colouring each entry
 * from an application resource and copying that colour onto the channel's output data.
 * CurveSelector reads the device and its data through the application's IApp context and hands its
 * CurveItem list to the ItemsControl as the item source.
 */
using ACME.Data;
using ACME.Interface;
using ACME.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ACME.UIBase
{
    public class CurveItem
    {
        public uint ChNo { get; set; }
        public string Display { get; set; }
        public SolidColorBrush ActiveBackground { get; set; }
    }

    public class CurveSelector : ItemsControl
    {
        #region Prop.
        public uint ChannelCount { get; set; }

        private List<CurveItem> channels = new List<CurveItem>();
        private IApp app;
        private IContext ctx;
        #endregion

        #region Construction
        public CurveSelector()
        {
        }

        public MainViewModel MainViewModel { get; set; }
        #endregion

        public override void BeginInit()
        {
            base.BeginInit();
            ReBind();
        }

        /// <summary>
        /// 重新綁定，會重新建立 ItemsControl 內容｡
        /// </summary>
        public void ReBind(Boolean recreate = false)
        {
            // Only a call with recreate set to true rebuilds the list. Any other call leaves the
            // items exactly as they were.
            if (recreate)
            {
                channels.Clear();
                app = Application.Current as IApp;
                ctx = app.context;
                ChannelCount = ctx.ActiveDevice.DeviceDescription.GainOutCount;
                for (UInt32 ch=0; ch<ChannelCount; ch++)
                {
                    // Resource keys are numbered from one, so channel 0 looks up "CurveCH1", and
                    // the resource must hold a Color for the cast below.
                    var colorObj = app.FindResource(String.Format("CurveCH{0}", ch + 1));
                    Color color = (colorObj == null) ? Colors.Silver : (Color)colorObj;
                    // The output channel list is indexed by the channel number, so it needs at
                    // least ChannelCount entries.
                    var channelData = ctx.ActiveDeviceData.OutputChannelDatas[(int)ch] as OutputChannelData;
                    channelData.ChannelColor = color;
                    channels.Add(new CurveItem { 
                        ChNo = ch, 
                        Display = (ch + 1).ToString(),
                        ActiveBackground = new SolidColorBrush(color),
                    });
                }

                // Clearing the source first makes the control regenerate its items, because the
                // same list instance is assigned again.
                ItemsSource = null;
                ItemsSource = channels;
            }
        }


    }
}
