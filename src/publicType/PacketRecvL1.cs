/*
 * Holds one receive-packet definition and decodes incoming packets against it. DataIn splits each
 * byte array over the ordered fields in hexFieldContent, converts numeric fields through optional
 * NCalc formulas into item.Number, then passes the results to CheckCurveRefresh. When LostCheck is
 * on, DataIn also compares the serial-number field with the previous packet's serial. OpenCurve
 * builds one tab for all plain numeric fields plus one per FIFO field, and CheckCurveRefresh
 * relies on UcCurveList keeping exactly that order. Shine is raised on each accepted or rejected
 * packet and cleared by a one-shot timer, while LostCheck owns the log window that LostMsgShow and
 * LostNumUpdate write into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

using System.Text.RegularExpressions;
using static System.BitConverter;
using Newtonsoft.Json;
using System.Threading;
using NCalc;
using Expression = NCalc.Expression;
using Dragablz;

namespace publicType {
    /// <summary>
    /// OptOut serializes every public member unless it is marked JsonIgnore. The layout (ID,
    /// IDType, Number, Checked, PacketName, hexFieldContent) is therefore saved, but window, blink
    /// and curve state is not.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class PacketRecvL1 : ObservableObject {
        IDTypeDef _IDType;
        public IDTypeDef IDType {
            get => _IDType;
            set {
                // The new type is stored first, then ID is re-masked through its own setter.
                // Switching from extended to standard trims an existing 0x1ABCDE to 0x4DE, and
                // switching back does not bring the cut bits back.
                this.SetProperty(ref _IDType, value, CreatePropertyChangedAction());
                //根据ID类型自动规范ID范围数值
                if(value == IDTypeDef.EXTENDED_ID) ID &= 0x1FFFFFFF;
                else ID &= 0x7FF;
            }
        }
        uint _ID;
        public uint ID {
            get => _ID;
            set {
                // Masks by the current IDType: 29 bits for extended and 11 bits for anything else.
                // So 0xFFFFFFFF is stored as 0x1FFFFFFF or as 0x7FF.
                if(IDType == IDTypeDef.EXTENDED_ID) value &= 0x1FFFFFFF;
                else value &= 0x7FF;
                this.SetProperty(ref _ID, value, CreatePropertyChangedAction());               
            }
        }
        bool _IsWinShow;
        [JsonIgnore]
        public bool IsWinShow {
            get => _IsWinShow;
            set {
                this.SetProperty(ref _IsWinShow, value, CreatePropertyChangedAction());
            }
        }
        int _Number;
        public int Number {
            get => _Number;
            set {
                this.SetProperty(ref _Number, value, CreatePropertyChangedAction());
            }
        }
        bool _Checked;
        public bool Checked {
            get => _Checked;
            set {
                this.SetProperty(ref _Checked, value, CreatePropertyChangedAction());
            }
        }
        string _PacketName;
        public string PacketName {
            get => _PacketName;
            set {
                this.SetProperty(ref _PacketName, value, CreatePropertyChangedAction());
            }
        }
        NotifyingCollection<RecvHexFieldContentL2> _hexFieldContent;
        public NotifyingCollection<RecvHexFieldContentL2> hexFieldContent {
            get => _hexFieldContent;
            set {
                this.SetProperty(ref _hexFieldContent, value, CreatePropertyChangedAction());
            }
        }
        /// <summary>
        /// Runs on adds, removes, moves and replaces and sets each field's ID to its position in
        /// the list. A Reset is ignored, so IDs are not renumbered after a clear.
        /// </summary>
        void HexListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) {
            if(args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) return;

            //列表有数据动态变化的话就修改索引，后面用在了曲线派发上
            foreach(var item in hexFieldContent) 
                item.ID = hexFieldContent.IndexOf(item);
        }
        //接收时闪烁
        bool _Shine;
        [JsonIgnore]
        public bool Shine {
            get => _Shine;
            set {
                // Every true re-arms a one-shot countdown of 100 + 3600/60 = 160 ms; a period of 0
                // means it fires only once. A packet arriving within that time restarts the
                // countdown, so the blink stays on.
                this.SetProperty(ref _Shine, value, CreatePropertyChangedAction());

                //启动定时器
                if(value) timerIntTwink.Change(100 + 3600/60, 0);          
            }
        }
        /// <summary>
        /// Created with an infinite due time, so it stays idle until Shine is set. Its callback
        /// runs on a thread-pool thread, so clearing Shine raises PropertyChanged off the UI
        /// thread.
        /// </summary>
        Timer timerIntTwink;
        /// <summary>
        /// Clears the blink and parks the timer again until the next Shine = true.
        /// </summary>
        void timerIntTwinkCallback(object state) {
            Shine = false;
            timerIntTwink.Change(Timeout.Infinite, 0);//停止定时器
        }

        /// <summary>
        /// 曲线列表
        /// </summary>
        [JsonIgnore]
        public List<UserControl_Curve>UcCurveList;
        /// <summary>
        /// 打开曲线
        /// </summary>
        bool _OpenCurve;
        /// <summary>
        /// Setting true while UcCurveList is empty builds the curve set; setting true again while
        /// curves exist only updates the flag. If nothing can be drawn, or an open curve window has
        /// no tab control, it returns before SetProperty, so the flag keeps its old value. Setting
        /// false closes every curve tab this packet opened.
        /// </summary>
        [JsonIgnore]
        public bool OpenCurve {
            get => _OpenCurve;
            set {
                if(value) {
                    //曲线已经打开的话只更新状态
                    if(UcCurveList.Count == 0) {
                        //普通类型的数据合并到同一个曲线里
                        var curveBase = new NameAndCurveNameList();
                        // Ends up as the combined plain-field curve first, then one entry per FIFO
                        // field in list order. CheckCurveRefresh hands out values in this same
                        // order.
                        var msgs = new List<NameAndCurveNameList>();

                        foreach(var item in hexFieldContent) {
                            if(item.DataConvert == null) continue;
                            var select = item.DataConvert.SelectItem;
                            // Only these six conversion types with ShowCurve set can be plotted.
                            // CheckCurveRefresh applies the same filter, so both sides count the
                            // same curves.
                            if(select != RecvDataConvertTypeDef.Int
                                && select != RecvDataConvertTypeDef.UInt
                                && select != RecvDataConvertTypeDef.Float
                                && select != RecvDataConvertTypeDef.Double
                                && select != RecvDataConvertTypeDef.BCD
                                && select != RecvDataConvertTypeDef.Fifo) continue;
                            if(!item.DataConvert.ShowCurve) continue;

                            //把普通的类型加进来（和fifo无关，都是一个一个的数据，不用合并的）
                            if(select != RecvDataConvertTypeDef.Fifo) {
                                curveBase.FieldNameList.Add(item.DataConvert.Name);
                                // A missing line style is created and stored back on the field, so
                                // the curve and the saved configuration share one LineProperty
                                // object. FIFO channels get the same treatment below.
                                if(item.DataConvert.Line == null) item.DataConvert.Line = new LineProperty();
                                curveBase.PropertyList.Add(item.DataConvert.Line);
                            }
                            //fifo种类处理
                            else if(item.DataConvert.FifoList != null && item.DataConvert.FifoList.Count != 0) {
                                // A FIFO field with channels gets its own tab named
                                // "packet-field", with one line per channel. A FIFO field without
                                // channels is left out.
                                var data = new NameAndCurveNameList {
                                    Name = PacketName + "-" + item.DataConvert.Name,
                                    FieldNameList = item.DataConvert.FifoList.Select(fifo => fifo.name).ToList(),
                                    PropertyList = item.DataConvert.FifoList.Select(fifo => { if(fifo.Line == null) fifo.Line = new LineProperty(); return fifo.Line; }).ToList()
                                };
                                msgs.Add(data);
                            }
                        }

                        //普通类型的曲线放在第一个
                        if(curveBase.FieldNameList.Count != 0) {
                            curveBase.Name = PacketName;
                            msgs.Insert(0, curveBase);
                        }

                        //所有元素都没能加成功
                        if(msgs.Count == 0) {
                            // Reached when no field passes the filter, or when every passing field
                            // is a FIFO without channels.
                            Lengths.ShowConfirm("Error", "No curves can be drawn", null);
                            return;
                        }

                        //曲线窗口列表
                        WindowTabCurve wtc = null;
                        TabablzControl ttc = null;

                        //查找已打开的曲线窗口
                        foreach(Window item in Application.Current.Windows) {
                            // Reuses the first open WindowTabCurve, so curves from all packets
                            // share one window. The window's TabablzControl is found by searching
                            // its visual tree.
                            if(item.GetType() == typeof(WindowTabCurve)) {
                                wtc = (WindowTabCurve)item;                        
                                ttc = VisualTreeHelpers.FindDescendant<TabablzControl>(wtc);
                                break;
                            }
                        }
                        // A new window supplies its own Tab_Main, so the missing-tab error only
                        // applies to an existing window.
                        if(wtc == null) {
                            wtc = new WindowTabCurve();
                            ttc = wtc.Tab_Main;
                        } else if(ttc == null) {
                            Lengths.ShowConfirm("Error", "The curve window has no tab control", null);
                            return;
                        }

                        //清空列表，全部重加
                        UcCurveList.Clear();

                        //加tab
                        foreach(var item in msgs) {
                            // Each control receives this packet plus its name and line-style
                            // lists. Tabs are added in msgs order, so UcCurveList index i matches
                            // msgs entry i.
                            var ucCurve = new UserControl_Curve(this, item.FieldNameList, item.PropertyList);
                            UcCurveList.Add(ucCurve);

                            var tab = new TabItem();
                            tab.Header = item.Name;
                            tab.Content = ucCurve;
                            ttc.Items.Add(tab);

                            //选择到最后一个，打开窗口可以看到刚刚加实时曲线，不然看到的是默认的第一个
                            TabablzControl.SelectItem(tab);
                        }

                        // Activate after Show brings an already open window to the front.
                        wtc.Show();
                        //如果已经开窗口了还再点控制曲线的话，就设置窗口顶置
                        wtc.Activate();
                    }
                }
                //关闭tab
                else if(UcCurveList.Count != 0) {
                    //逆序关闭
                    var i = UcCurveList.Count - 1;
                    while(i >= 0) {
                        // A control whose Parent is not a TabItem is skipped. The list is cleared
                        // afterwards in every case.
                        var tab = UcCurveList[i].Parent as TabItem;
                        if(tab != null) TabablzControl.CloseItem(tab);
                        i--;
                    }
                    UcCurveList.Clear();
                }
                // Stored only after the windows have been handled, so an early return above leaves
                // the previous value.
                this.SetProperty(ref _OpenCurve, value, CreatePropertyChangedAction());
            }
        }
        PacketLogWindow winLost;
        bool _LostCheck;
        [JsonIgnore]
        public bool LostCheck {
            get => _LostCheck;
            set {
                // Setting true replaces any open log window with a fresh one; setting false closes
                // it. LostMsgShow and LostNumUpdate write to winLost and do nothing while it is
                // null.
                if(value) {
                    //先关闭，避免弹出两个重复的窗口
                    if(winLost != null) {
                        winLost.Close();
                        winLost = null;
                    }

                    //数据构建
                    winLost = new PacketLogWindow(this);
                    winLost.Title = PacketName + " - lost check";
                    winLost.Show();
                } else {
                    if(winLost != null) {
                        winLost.Close();
                        winLost = null;
                    }
                }
                this.SetProperty(ref _LostCheck, value, CreatePropertyChangedAction());
            }
        }
        /// <summary>
        /// Appends an entry made of a millisecond timestamp followed by "lost", then one line each
        /// for the previous and current serial with their raw bytes in spaced hex (bytes 01 0A
        /// print as "01 0A"). It then shows the current serial as the window status.
        /// </summary>
        public void LostMsgShow(uint last, uint now, byte[] lastfield, byte[] nowfield) {
            if(winLost != null) {
                //获取当前时间
                DateTime currentTime = DateTime.Now;
                //将当前时间转换为日期时分秒毫秒格式 
                string str = currentTime.ToString("yyyy-MM-dd HH:mm:ss") + "." + currentTime.Millisecond.ToString("D3") + " ";
                str += "lost\n";
                //显示前一包和当前包的编号信息
                str += " - " + last.ToString() + " - " + BitConverter.ToString(lastfield, 0).Replace("-", " ") + "\n";
                str += " - " + now.ToString() + " - " + BitConverter.ToString(nowfield, 0).Replace("-", " ") + "\n";
                winLost.AppendLog(str);
                winLost.SetStatus(now.ToString() + " - " + BitConverter.ToString(nowfield, 0).Replace("-", " ") + "\n");
            }
        }
        /// <summary>
        /// Updates only the status line; DataIn calls it for every checked packet, whether in
        /// sequence or not.
        /// </summary>
        public void LostNumUpdate(uint now, byte[] nowfield) {
            if(winLost != null) {
                winLost.SetStatus(now.ToString() + " - " + BitConverter.ToString(nowfield, 0).Replace("-", " ") + "\n");
            }
        }

        string _ErrorTip;
        [JsonIgnore]
        public string ErrorTip {
            get => _ErrorTip;
            set {
                this.SetProperty(ref _ErrorTip, value, CreatePropertyChangedAction());
            }
        }

        /// <summary>
        /// 上一包的序列号字段
        /// </summary>
        byte[] fieldNumLast;
        /// <summary>
        /// 曲线数据类型对应的字节数
        /// </summary>
        int[] unitcnt_table;

        /// <summary>
        /// Subscribes HexListChanged to the initial collection and creates the blink timer idle.
        /// </summary>
        public PacketRecvL1() {
            hexFieldContent = new NotifyingCollection<RecvHexFieldContentL2>();
            hexFieldContent.CollectionChanged += HexListChanged;
            UcCurveList = new List<UserControl_Curve>();
            timerIntTwink = new Timer(timerIntTwinkCallback, null, Timeout.Infinite, 0);
            //字节数按 curvetype 的顺序
            unitcnt_table = new int[] { 1, 1, 2, 2, 3, 3, 4, 4, 4, 8 };
        }

        /// <summary>
        /// 数据输入
        /// </summary>
        /// <param name="array">数据体</param>
        public void DataIn(byte[] array) {

            //检查条目是否有不定长数组，并统计定长部分的字节数
            bool hasAnyArray = false;
            // cnt adds up CntLimit for every fixed-width field. CustomArrayAny fields add nothing
            // and only set hasAnyArray.
            int cnt = 0;
            foreach(var item in hexFieldContent) {
                if(item.HexType != RecvHexFieldTypeDef.CustomArrayAny) cnt += item.CntLimit;
                else hasAnyArray = true;
            }

            // With a variable array the packet must be at least cnt bytes long; without one it
            // must be exactly cnt. For 8 fixed bytes, 12 bytes pass only when an array exists. A
            // rejected packet leaves all field data unchanged but still blinks.
            if(hasAnyArray ? array.Length < cnt : array.Length != cnt) {
                ErrorTip = "the byte count of packet not adapt for data layout configure";
                Shine = true;
                return;
            }
            ErrorTip = "";

            //不定长数组占用剩余的字节
            int anyLength = 0;
            // The array takes whatever exceeds the fixed parts: 12 bytes against 8 fixed bytes
            // gives anyLength 4.
            if(hasAnyArray) anyLength = array.Length - cnt;

            //序列号字段
            byte[] serialField = null;
            bool serialBigEndian = false;
            int serialSize = 1;

            //数据绑定
            int index = 0;
            // Fields take consecutive slices in list order, so the order of hexFieldContent is the
            // byte layout.
            foreach(var item in hexFieldContent) {
                if(item.HexType == RecvHexFieldTypeDef.CustomArrayAny) {
                    item.HexData = array.Skip(index).Take(anyLength).ToArray();
                    index += anyLength;
                } else {
                    item.HexData = array.Skip(index).Take(item.CntLimit).ToArray();
                    index += item.CntLimit;
                    if(item.HexType == RecvHexFieldTypeDef.SerialNum) {
                        // If several fields are SerialNum, the last one wins. ToArray makes a
                        // separate copy, which later becomes fieldNumLast.
                        serialSize = item.CntLimit;
                        serialField = item.HexData.ToArray();
                        if(item.HasBigEndian && item.IsBigEndian) serialBigEndian = true;
                    }
                }

                // A field without a converter keeps only its raw bytes, and its Number is not
                // touched.
                if(item.DataConvert == null) continue;

                double number = 0.0;//表格显示数据内容.Number
                byte[] field_content = item.HexData;                    
                RecvDataConvertTypeDef select = item.DataConvert.SelectItem;
                int unitsize = item.CntLimit;
                bool hasBigEndian = item.HasBigEndian;//数据类型是否有大小端问题
                bool isBigEndian = item.IsBigEndian;//是否使用大端
                // BitConverter reads in host byte order. On a little-endian host, reversing a
                // big-endian field lets the same calls below decode it.
                if(hasBigEndian && isBigEndian) field_content = field_content.Reverse().ToArray();

                switch (select) {
                    case RecvDataConvertTypeDef.Int:
                        // Sizes other than 1, 2, 3, 4 or 8 skip the rest of this field, so its
                        // Number keeps the previous packet's value.
                        if(unitsize == 1) number = (sbyte)field_content[0];
                        else if(unitsize == 2) number = ToInt16(field_content, 0);
                        else if(unitsize == 3) {
                            var pad = new byte[1];
                            // A 3-byte value is sign-extended by appending 0xFF when the top
                            // byte's high bit is set. For example, FE FF FF becomes FE FF FF FF,
                            // which reads as -2.
                            if((field_content[2] & 0x80) != 0) pad[0] = 0xFF;
                            number = ToInt32(field_content.Concat(pad).ToArray(), 0);
                        }
                        else if(unitsize == 4) number = ToInt32(field_content, 0);
                        else if(unitsize == 8) number = ToInt64(field_content, 0);
                        else continue;
                        break;
                    case RecvDataConvertTypeDef.UInt:
                        // Unsigned 3-byte values are padded with a zero byte, so 01 00 80 reads as
                        // 0x800001 = 8388609.
                        if(unitsize == 1) number = field_content[0];
                        else if(unitsize == 2) number = ToUInt16(field_content, 0);
                        else if(unitsize == 3) number = ToUInt32(field_content.Concat(new byte[1]).ToArray(), 0);
                        else if(unitsize == 4) number = ToUInt32(field_content, 0);
                        else if(unitsize == 8) number = ToUInt64(field_content, 0);
                        else continue;
                        break;
                    // Float and Double read 4 and 8 bytes from the start of the field, whatever
                    // CntLimit is.
                    case RecvDataConvertTypeDef.Float: number = ToSingle(field_content, 0); break;
                    case RecvDataConvertTypeDef.Double: number = ToDouble(field_content, 0); break;
                    case RecvDataConvertTypeDef.BCD:
                        // Each byte adds two decimal digits: s is multiplied by 10, then set to 10
                        // × (s + high) + low. Bytes 12 34 give 12, then 10 × (120 + 3) + 4 = 1234.
                        // A nibble above 9 counts as 9, so 0x1A reads as 19.
                        double s = 0.0;
                        byte byteTemp, byte1, byte2;
                        for(int i = 0; i < field_content.Length; i++) {
                            byteTemp = field_content[i];
                            s = s * 10;
                            //每个半字节超过9的按9处理
                            byte1 = (byte)(byteTemp >> 4);
                            if(byte1 > 9) byte1 = 9;
                            byte2 = (byte)(byteTemp & 0x0F);
                            if(byte2 > 9) byte2 = 9;
                            s = 10 * (s + byte1) + byte2;
                        }
                        number = s; break;
                    // Fifo and any other type stop here, so Number is set only for the five scalar
                    // types.
                    default: continue;
                }

                //按表达式计算显示数值
                string expression = item.DataConvert.Expression;
                // A blank or whitespace-only formula means none. The raw value is passed as value. A
                // formula that fails to parse, throws, or returns a non-number, NaN or infinity
                // leaves the raw value in place.
                if(Regex.Replace(expression, @"[\s\n\r]+", "") != "") {
                    try {
                        // Names in the formula are matched ignoring case, and the decoded value is
                        // bound to value. For example, "value*0.1" on a raw 1234 shows 123.4.
                        var ncalc = new Expression(expression, EvaluateOptions.IgnoreCase);
                        ncalc.Parameters["value"] = number;
                        if(!ncalc.HasErrors()) {
                            object result = ncalc.Evaluate();
                            if(Lengths.IsNumericType(result)) {
                                double tmp_double = Convert.ToDouble(result);
                                if(!double.IsNaN(tmp_double) && !double.IsInfinity(tmp_double)) number = tmp_double;
                            }
                        }
                    } catch(Exception) { }
                }

                //作为曲线基础数据，把数据赋值到后面
                item.Number = number;
            }

            //曲线刷新
            CheckCurveRefresh();

            //校检序列号
            // A layout without a serial-number field has nothing to check.
            if(LostCheck && serialField != null) {
                // A big-endian serial is reversed into host order first. Appending four zero bytes
                // lets a 1- to 3-byte serial read as a 32-bit value, so a 2-byte 34 12 gives
                // 0x1234.
                byte[] nowBytes = serialField;
                if(serialBigEndian) nowBytes = nowBytes.Reverse().ToArray();
                uint now = ToUInt32(nowBytes.Concat(new byte[4]).ToArray(), 0);//把序列号转换成一个32bit的无符号数
                // The first checked packet has nothing to compare with and only records its
                // serial.
                if(fieldNumLast != null) {
                    byte[] lastBytes = fieldNumLast;
                    if(serialBigEndian) lastBytes = lastBytes.Reverse().ToArray();
                    // last + 1 is turned back into bytes with GetBytes and checked against
                    // nowBytes by Lengths.PrefixEquals, using serialSize. On a mismatch, the log
                    // receives both serials with their raw, unreversed bytes.
                    uint last = ToUInt32(lastBytes.Concat(new byte[4]).ToArray(), 0);
                    //序列号不连续，给出前一包和后一包对比内容，显示数据有丢失疑似
                    if(!Lengths.PrefixEquals(GetBytes(last + 1), nowBytes, serialSize))
                        LostMsgShow(last, now, fieldNumLast, serialField);
                }

                //上报当前序列号
                LostNumUpdate(now, serialField);
                // This packet's copied serial becomes the baseline for the next one.
                fieldNumLast = serialField;
            } else {
                // Dropping the last serial while checking is off (or no serial field is laid out)
                // means the first packet after re-enabling is not compared with a stale one.
                fieldNumLast = null;
            }

            //完成接收显示，方便查看效果
            Shine = true;
        }

        /// <summary>
        /// Works out how many whole channel groups a FIFO field holds, where a group is one value
        /// per channel. With Int16 and Float channels a group is 2 + 4 = 6 bytes, so 20 bytes give
        /// fifocnt 3 and the last 2 bytes are ignored. It returns false and leaves fifocnt
        /// unchanged when there are no channels or not even one full group.
        /// </summary>
        bool ReadCurveCntCalc(RecvHexFieldContentL2 msg, ref int fifocnt) {
            /*计算组合数据的长度，进行后面fifo数据的切片计算*/
            int group_unit_cnt = 0;
            if(msg.DataConvert.FifoList.Count == 0) return false;//无数据不算Fifo统计了
            foreach(var v in msg.DataConvert.FifoList) {
                // unitcnt_table is indexed by the numeric curvetype value, so its widths
                // 1,1,2,2,3,3,4,4,4,8 must stay in that enum's order and match the slices
                // ReadFifoValue decodes.
                group_unit_cnt += unitcnt_table[(int)v.datatype];
            }
            if(msg.HexData.Length < group_unit_cnt) return false;//字节太少不是
            fifocnt = msg.HexData.Length / group_unit_cnt;//计算组合数量，中间 /  为截断模式，不要用 Math.Truncate
            return true;
        }

        /// <summary>
        /// 曲线刷新
        /// </summary>
        void CheckCurveRefresh() {
            //曲线没有打开时不刷新数据
            if(UcCurveList.Count == 0) return;
            // Refreshes only while curves are open. The count check further down catches layouts
            // that no longer match the open tabs.
            if(OpenCurve == false) return;

            //fifo元素按类型转换成数字并按表达式计算
            double ReadFifoValue(CurveChannelInfo fifo, byte[] field_content_cut) {
                // Converts one channel slice the same way DataIn converts scalar fields. Unlike
                // DataIn, a formula that returns NaN or infinity yields 0 instead of the raw
                // value.
                if(fifo.bigending) field_content_cut = field_content_cut.Reverse().ToArray();

                double x0 = 0.0;
                //根据数据类型转换成数字放进去
                switch(fifo.datatype) {       
                    case curvetype.Int8:
                        x0 = (sbyte)field_content_cut[0]; 
                        break;         
                    case curvetype.UInt8:
                        x0 = field_content_cut[0];
                        break;         
                    case curvetype.Int16:
                        x0 = ToInt16(field_content_cut, 0); 
                        break;         
                    case curvetype.UInt16:
                        x0 = ToUInt16(field_content_cut, 0);
                        break;         
                    case curvetype.Int24:
                        var pad = new byte[1];
                        // Same sign extension as in DataIn: FE FF FF becomes -2.
                        if((field_content_cut[2] & 0x80) != 0) pad[0] = 0xFF;
                        x0 = ToInt32(field_content_cut.Concat(pad).ToArray(), 0);
                        break;         
                    case curvetype.UInt24:
                        x0 = ToUInt32(field_content_cut.Concat(new byte[1]).ToArray(), 0);
                        break;         
                    case curvetype.Int32:
                        x0 = ToInt32(field_content_cut, 0);
                        break;         
                    case curvetype.UInt32:
                        x0 = ToUInt32(field_content_cut, 0);
                        break;         
                    case curvetype.Float:  
                        x0 = ToSingle(field_content_cut, 0);
                        break;         
                    case curvetype.Double: 
                        x0 = ToDouble(field_content_cut, 0);
                        break;         
                    // An unknown type leaves x0 at 0 before any formula is applied.
                    default:
                        break;
                }

                //计算fifo类型数据
                if(Regex.Replace(fifo.expression, @"[\s\n\r]+", "") != "") {
                    try {
                        var ncalc = new Expression(fifo.expression, EvaluateOptions.IgnoreCase);
                        ncalc.Parameters["value"] = x0;
                        if(!ncalc.HasErrors()) {
                            x0 = Convert.ToDouble(ncalc.Evaluate());
                            if(double.IsNaN(x0) || double.IsInfinity(x0)) x0 = 0.0;
                        }
                    } catch(Exception) {
                    }
                }
                return x0;
            }

            // coll_double_all holds one value per plain field, in list order. coll_list_double_all
            // holds, per FIFO field, one list per channel with fifocnt samples each.
            var coll_double_all = new List<double>();
            var coll_list_double_all = new List<List<List<double>>>();    
                
            foreach(RecvHexFieldContentL2 item in hexFieldContent) {
                if(item.DataConvert == null) continue;
                if(!item.DataConvert.ShowCurve) continue;
                var select = item.DataConvert.SelectItem;
                if(select != RecvDataConvertTypeDef.Int
                    && select != RecvDataConvertTypeDef.UInt
                    && select != RecvDataConvertTypeDef.Float
                    && select != RecvDataConvertTypeDef.Double
                    && select != RecvDataConvertTypeDef.BCD
                    && select != RecvDataConvertTypeDef.Fifo) continue;

                //普通类型直接使用表格显示的数值
                if(select != RecvDataConvertTypeDef.Fifo) {
                    coll_double_all.Add(item.Number);
                    continue;
                }

                //fifo数据抓取
                if(item.DataConvert.FifoList == null) continue;
                if(item.DataConvert.FifoList.Count == 0) continue;
                int fifocnt = 0;
                // A field too short for one group adds no entry. The counts then differ from the
                // open tabs, and the whole refresh below is skipped.
                if(!ReadCurveCntCalc(item, ref fifocnt)) continue;//检查组合是否满足形状

                int fifol = item.DataConvert.FifoList.Count;//组合元素数量
                coll_list_double_all.Add(new List<List<double>>());
                for(int i = 0; i < fifol; i++) coll_list_double_all.Last().Add(new List<double>());

                // Copied into a list so each slice can be taken and then removed from the front.
                var fifo_array_all = item.HexData.ToList();//fifo数据段

                // Take Int16 and Float channels with fifocnt 3. Channel order means three Int16
                // values (6 bytes) followed by three floats (12 bytes). The interleaved branch
                // instead reads Int16, Float, three times over.
                if(item.DataConvert.CurveOrderByChannel) {
                    //按通道排列：先是第一个通道的全部数据，再是下一个通道
                    for(int j = 0; j < fifol; j++) {
                        CurveChannelInfo channel = item.DataConvert.FifoList[j];
                        int unitsize = unitcnt_table[(int)channel.datatype];
                        for(int i = 0; i < fifocnt; i++) {
                            byte[] field_content_cut = fifo_array_all.Take(unitsize).ToArray();
                            fifo_array_all.RemoveRange(0, unitsize);
                            coll_list_double_all.Last()[j].Add(ReadFifoValue(channel, field_content_cut));
                        }
                    }
                } else {
                    //按组合排列：每组依次包含各个元素
                    for(int i = 0; i < fifocnt; i++) {
                        for(int j = 0; j < fifol; j++) {
                            CurveChannelInfo channel = item.DataConvert.FifoList[j];
                            int unitsize = unitcnt_table[(int)channel.datatype];
                            byte[] field_content_cut = fifo_array_all.Take(unitsize).ToArray();
                            fifo_array_all.RemoveRange(0, unitsize);
                            coll_list_double_all.Last()[j].Add(ReadFifoValue(channel, field_content_cut));
                        }
                    }
                }
            }

            //曲线数量和数据对不上时不刷新
            if(UcCurveList.Count != coll_list_double_all.Count + (coll_double_all.Count == 0 ? 0 : 1)) return;

            //曲线显示绘制
            if(coll_double_all.Count != 0) {
                // Tabs were built with the combined curve first and the FIFO curves after it. So
                // curve 0 takes the scalar list and curve ii takes FIFO entry ii - 1; the count
                // check above makes sure these indexes exist.
                for(var ii = 0; ii < UcCurveList.Count; ii++) {
                    if(ii == 0) UcCurveList[ii].RefreshCurve(coll_double_all);
                    else UcCurveList[ii].RefreshCurveFifo(coll_list_double_all[ii - 1]);
                }
            } else {
                // With no scalar values, every tab is a FIFO curve and indexes match one to one.
                for(var ii = 0; ii < UcCurveList.Count; ii++)
                    UcCurveList[ii].RefreshCurveFifo(coll_list_double_all[ii]);
            }
        }
    }
}
