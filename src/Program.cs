/*
 * Collects hardware and OS details through WMI queries, formats them into one labelled text block,
 * and posts it as a form to a web endpoint once the user types a contact number. Main calls the
 * eight getters in sequence, and each getter catches its own errors and returns fallback text, so
 * one failed query only changes its own line. Nothing is sent if the input box is cancelled or
 * left at its prefilled value. Upload errors reach Main's catch and are shown in a message box.
 */
using System;
using System.Collections.Specialized;
using System.Management;
using System.Net;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Collections.Generic;

namespace EvdeNia {
    class Program {
        [STAThread]
        static void Main(string[] args) {
            // TLS 1.2 is set before the WebClient is created so that the later HTTPS upload
            // negotiates that protocol.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try {
                string cpu = GetInfo("Win32_Processor", "Name");
                string vga = GetVgaDetail();
                string model = GetDetailedModel(); 
                string os = GetOSInfo();           
                string display = GetDisplayDetail(); 
                string ram = GetRamDetail();
                string drive = GetDriveDetail();
                string health = GetBatteryEfficiency();

                string specs = 
                    $"[모델] {model}\n" +
                    $"[OS] {os}\n" +
                    $"[Display] {display}\n" +
                    $"[CPU] {cpu}\n" +
                    $"[RAM] {ram}\n" +
                    $"[VGA] {vga}\n" +
                    $"[Drive] {drive}\n" +
                    $"[Battery] {health}";

                string phone = Interaction.InputBox("고객님의 PC 사양을 새솔상사로 전송하겠습니다.\n\n관리자가 사양 확인 후 매입 가격을 안내드릴 예정이니 연락처를 기재해 주세요.", "새솔상사 사양 전송", "010-");

                // InputBox returns an empty string on cancel, and "010-" means the prefilled
                // prefix was left unchanged; in both cases Main returns without sending.
                if (string.IsNullOrEmpty(phone) || phone == "010-") return;

                using (WebClient client = new WebClient()) {
                    NameValueCollection data = new NameValueCollection();
                    data["auth_key"] = "YOUR_AUTH_KEY"; 
                    data["user_name"] = "프로그램신청";
                    data["phone"] = phone;
                    data["specs"] = specs;

                    // The SHOP_URL environment variable overrides the default endpoint when it is
                    // set.
                    string url = Environment.GetEnvironmentVariable("SHOP_URL") ?? "https://shop.example/index.php";
                    // UploadValues sends the collection as a form-encoded POST, and the success
                    // box only appears if this call does not throw.
                    client.UploadValues(url, data);
                    MessageBox.Show("사양 정보가 성공적으로 관리자에게 전송되었습니다!", "전송 완료");
                }
            }
            catch (Exception ex) { MessageBox.Show("오류 발생: " + ex.Message, "오류 안내"); }
        }

        static string GetDisplayDetail() {
            try {
                List<string> names = new List<string>();
                string res = "";
                // Monitor names from Plug and Play entities are deduplicated, so two entries with
                // the same name appear once.
                using (var s = new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity WHERE Service='monitor' OR Name LIKE '%Monitor%'")) {
                    foreach (ManagementObject obj in s.Get()) {
                        string n = obj["Name"]?.ToString();
                        if (!string.IsNullOrEmpty(n) && !names.Contains(n)) names.Add(n);
                    }
                }
                using (var s = new ManagementObjectSearcher("SELECT VideoModeDescription FROM Win32_VideoController")) {
                    // Only the last video controller's mode description survives this loop. For
                    // names A and B the result is "A / B (description)".
                    foreach (ManagementObject obj in s.Get()) { res = obj["VideoModeDescription"]?.ToString(); }
                }
                string monitorStr = names.Count > 0 ? string.Join(" / ", names) : "모니터 정보 없음";
                return monitorStr + " (" + res + ")";
            } catch { return "모니터 정보 오류"; }
        }

        static string GetVgaDetail() {
            try {
                string result = "";
                using (var s = new ManagementObjectSearcher("SELECT Name, AdapterRAM FROM Win32_VideoController")) {
                    foreach (ManagementObject obj in s.Get()) {
                        string n = obj["Name"]?.ToString();
                        // Bytes are converted to whole gigabytes: 4294967296 / 1073741824 = 4,
                        // which gives "(4GB)".
                        double r = Math.Round((uint)obj["AdapterRAM"] / 1073741824.0, 0);
                        result += $"{n} ({r}GB) / ";
                    }
                }
                // Each adapter's entry ends with " / ", so the trailing separator is stripped,
                // leaving "Adapter1 (4GB) / Adapter2 (2GB)".
                return result.TrimEnd(' ', '/');
            } catch { return "확인 불가"; }
        }

        static string GetOSInfo() {
            try {
                using (var s = new ManagementObjectSearcher("SELECT Caption, OSArchitecture FROM Win32_OperatingSystem")) {
                    // Returns on the first instance, so the result is "Caption (architecture)"
                    // from that instance only.
                    foreach (ManagementObject obj in s.Get()) return $"{obj["Caption"]} ({obj["OSArchitecture"]})";
                }
            } catch { }
            return "확인 불가";
        }

        static string GetDetailedModel() {
            try {
                string m = "", p = "";
                using (var s = new ManagementObjectSearcher("SELECT Manufacturer, Product FROM Win32_BaseBoard")) {
                    foreach (ManagementObject obj in s.Get()) {
                        // If there are several baseboard instances, the last one wins.
                        m = obj["Manufacturer"]?.ToString().Trim();
                        p = obj["Product"]?.ToString().Trim();
                    }
                }
                // An empty product, or a placeholder containing "System Product", switches to the
                // computer-system manufacturer and model, replacing both values.
                if (string.IsNullOrEmpty(p) || p.Contains("System Product")) {
                    using (var s = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem")) {
                        foreach (ManagementObject obj in s.Get()) {
                            m = obj["Manufacturer"]?.ToString().Trim();
                            p = obj["Model"]?.ToString().Trim();
                        }
                    }
                }
                return m + " " + p;
            } catch { return "모델 확인 불가"; }
        }

        static string GetBatteryEfficiency() {
            try {
                uint f = 0, d = 0;
                // Both battery queries use the root\WMI namespace, and the last instance of each
                // class wins.
                using (var s = new ManagementObjectSearcher("root\\WMI", "SELECT FullChargedCapacity FROM BatteryFullChargedCapacity")) {
                    foreach (ManagementObject obj in s.Get()) { f = (uint)obj["FullChargedCapacity"]; }
                }
                using (var s = new ManagementObjectSearcher("root\\WMI", "SELECT DesignedCapacity FROM BatteryStaticData")) {
                    foreach (ManagementObject obj in s.Get()) { d = (uint)obj["DesignedCapacity"]; }
                }
                // A design capacity of zero, whether because there are no instances or a zero
                // reading, is labelled as a desktop. Example: f=45000 and d=50000 give "45000 /
                // 50000 (90%)".
                if (d > 0) return $"{f} / {d} ({Math.Round(((double)f / d) * 100, 1)}%)";
                return "데스크탑 (배터리 없음)";
            } catch { return "확인 불가"; }
        }

        static string GetDriveDetail() {
            try {
                string result = "";
                using (var s = new ManagementObjectSearcher("SELECT Caption, Size FROM Win32_DiskDrive")) {
                    foreach (ManagementObject obj in s.Get()) {
                        string caption = obj["Caption"]?.ToString();
                        // Integer division truncates: 500107862016 bytes / 1073741824 gives 465.
                        long size = Convert.ToInt64(obj["Size"]) / (1024 * 1024 * 1024);
                        
                        // 상태(건강도) 체크 시도
                        string status = "정상";
                        try {
                            // This status query is not filtered by disk, so for each disk the
                            // status becomes "주의" if any instance returned reports PredictFailure.
                            // If the query throws, the status becomes "정상(추정)".
                            using (var pSearch = new ManagementObjectSearcher("root\\WMI", "SELECT PredictFailure FROM MSStorageDriver_FailurePredictStatus")) {
                                foreach (ManagementObject pObj in pSearch.Get()) {
                                    if ((bool)pObj["PredictFailure"]) status = "주의";
                                }
                            }
                        } catch { status = "정상(추정)"; }

                        // The caller receives this string with its trailing " / " kept.
                        result += $"{caption} ({size}GB) [상태:{status}] / ";
                    }
                }
                return result;
            } catch { return "확인 불가"; }
        }

        static string GetRamDetail() {
            try {
                string sizes = ""; long total = 0; int count = 0; string speed = ""; string manufacturers = "";
                using (var s = new ManagementObjectSearcher("SELECT Capacity, Speed, Manufacturer FROM Win32_PhysicalMemory")) {
                    foreach (ManagementObject obj in s.Get()) {
                        // Capacity is truncated to whole gigabytes per module before it is summed
                        // into the total.
                        long sizeG = Convert.ToInt64(obj["Capacity"]) / (1024 * 1024 * 1024);
                        // Speed keeps only the last module's value.
                        speed = obj["Speed"]?.ToString();
                        string m = obj["Manufacturer"]?.ToString().Trim();
                        // Only these three manufacturer codes are replaced by names; any other
                        // value passes through unchanged.
                        if (m == "00CE") m = "Samsung"; else if (m == "0ADF") m = "SK Hynix"; else if (m == "02FE") m = "Micron";
                        sizes += $"{sizeG}G ";
                        manufacturers += m + " / ";
                        total += sizeG; count++;
                    }
                }
                // Example: two 8 GB Samsung modules at 3200 give "16GB (8G 8G / 3200MHz / 2개 /
                // 제조사: Samsung / Samsung)".
                return $"{total}GB ({sizes.Trim()} / {speed}MHz / {count}개 / 제조사: {manufacturers.TrimEnd(' ', '/')})";
            } catch { return "확인 불가"; }
        }

        static string GetInfo(string cls, string prop) {
            try {
                // The class and property are concatenated straight into the WQL text.
                using (var s = new ManagementObjectSearcher("SELECT " + prop + " FROM " + cls)) {
                    // Returns the first instance's value, which is null if that property is null.
                    // "정보 없음" is returned only when there are no instances or the query throws.
                    foreach (ManagementObject o in s.Get()) { return o[prop]?.ToString(); }
                }
            } catch { }
            return "정보 없음";
        }
    }
}
