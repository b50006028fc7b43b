// The obfuscated calls of the copy helpers MixAppointment / MixMeetingMessage (MixJob.MixItemKinds.cs) and CopyTaskChanges
// (MixJob.Tasks.cs) whose definitions are missing: each forwards to the EWS member its call site reads or writes.
// (MixJob.ItemForwarders/.RecipientForwarders.cs hold readable twins of several of them but stay out of the build.)
using System;
using System.Globalization;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.PropertyInformation;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        // job options the copy helpers read
        private bool JQHtwmLB2o => CleanPrivate;
        private int bRftB7Hrg2 => Direction;
        private bool OfOtFjaNKl => FilterPrivate;

        // strings and values
        private static bool xEErNFRet4ox929cv2u(object a, object b) => !string.Equals(a as string, b as string);
        private static bool NA7YPDU5fddprHUv4eN(object text) => string.IsNullOrEmpty(text as string);
        private static object HQt7eSRMSN2OaWNFmfL(object a, object b) => string.Concat(a, b);
        private static object RiPseXRnNmHdb132ewL(object a, object b, object c) => string.Concat(a, b, c);
        private static object EUQwqHRYKvYQcHkHiFA(object format, object[] args) => string.Format((string)format, args);
        private static object RsGZaIRhBj87PpxkLfT(Exception e) => e.Message;
        private static object lhpV6p0QwpDBJo8Hf4V() => CultureInfo.CurrentCulture;
        private static object kkuGJw0pnFqDs7X1PCg(object culture) => ((CultureInfo)culture).TwoLetterISOLanguageName;
        private static bool hoNbCO0ciadClcau0Y5(StringList a, StringList b) => (a == null ? "" : a.ToString()) != (b == null ? "" : b.ToString());
        private static object R73D3ORLecdm9HnuMGb() => KnownExtendedProperties.Instance;

        // item
        private static bool RVYPmkqWN7eM1WdZ6xj(object item) => IsPrivate(item);
        private static bool MemcNO0lxuhl4DUUpeK(Item item) => item.IsNew;
        private static object I0D6sHq3K8EHnGhrC0I(Item item) => item.Subject;
        private static void DNE7RRqa6eL4muFXyXZ(Item item, object subject) => item.Subject = (string)subject;
        private static object oB3YCMqTLmpTIZ1eNp0(Item item) => item.Body;
        private static void taF4IRqpa9jjPas1kgg(Item item, object body) => item.Body = (MessageBody)body;
        private static object ArlrYDqjodqo2XAVbnp(object text) => new MessageBody((string)text);
        private static object Jw7ZFiqeVTfRqUfSNPJ(Item item) => item.Categories;
        private static void o8U3Qq0a9Qu2MaeB1wb(Item item, object categories) => item.Categories = (StringList)categories;
        private static Sensitivity nBWdid0jCIKU3b0fkyt(Item item) => item.Sensitivity;
        private static void UQgLOL0AXKQsXjKWIRC(Item item, Sensitivity value) => item.Sensitivity = value;
        private static void VO576JqLMgivpyKbxiK(Item item, ExtendedPropertyDefinition definition, object value) => item.SetExtendedProperty(definition, value);
        private static void ppX5j9qlbfJ1pDBG1Xg(Item item, ExtendedPropertyDefinition definition) => item.RemoveExtendedProperty(definition);
        private static object yD2oaAqycxDQlESB4Ww(Item item) => item.ItemClass;
        private static void yMLwPNqieHMsjSnnllM(Item item, object itemClass) => item.ItemClass = (string)itemClass;
        private static bool T2Bw3ad8QSeUwwyBTcq(Item item) => item.IsReminderSet;
        private static void v6NBwOdHxDKdY5HsPqU(Item item, bool value) => item.IsReminderSet = value;
        private static object Xm9rsmd7B623acReb9W(Item item) => item.InReplyTo;
        private static void OfY98ddnIBE7jq1ejIw(Item item, object value) => item.InReplyTo = (string)value;
        private static object FP7DYndofyySo3iR56N(Item item) => item.Culture;
        private static void F5bgJVdlgle9daJHpsO(Item item, object value) => item.Culture = (string)value;
        private static Sensitivity PydHIMdTHaH5yD80dQT(Item item) => item.Sensitivity;
        private static void DeE9xrd2osacUPMRAf9(Item item, Sensitivity value) => item.Sensitivity = value;
        private static DateTime fGRdImdEC4bRgSBBSgj(Item item) => item.ReminderDueBy;
        private static void z3AJy4dVrIsh11AoYir(Item item, DateTime value) => item.ReminderDueBy = value;

        // appointment
        private static object TkASMJqzBEgmxMJ2iDb(Appointment appointment) => appointment.Organizer;
        private static DateTime WRwIysqbvsJWicruQKw(Appointment appointment) => appointment.Start;
        private static void cU2jBy0xc2El51xkQAh(Appointment appointment, DateTime value) => appointment.Start = value;
        private static DateTime yv320i0FsSM82BlB4y2(Appointment appointment) => appointment.End;
        private static void cSgo560etaVuok8j2p8(Appointment appointment, DateTime value) => appointment.End = value;
        private static object SsS5Ck052LCDDBS33QL(Appointment appointment) => appointment.Location;
        private static void I7JtSG0ZKnMtFx08cmB(Appointment appointment, object value) => appointment.Location = (string)value;
        private static LegacyFreeBusyStatus go1AiTqAmm2nI7iP7kl(Appointment appointment) => appointment.LegacyFreeBusyStatus;
        private static void Iv1ZRLqNheQ300BgpLV(Appointment appointment, LegacyFreeBusyStatus value) => appointment.LegacyFreeBusyStatus = value;

        // message and addresses
        private static object D5luPs0NHRlgYdTgJY8(EmailMessage message) => message.From;
        private static void AewMw702TN5kxgh0hst(EmailMessage message, EmailAddress from) => message.From = from;
        private static object gVMfAm0Eos4WavLweD4(EmailMessage message) => message.ToRecipients;
        private static object pQ4hlV0igFFFrMrZcAZ(EmailMessage message) => message.CcRecipients;
        private static object cTrqbv0m4iJa1MGbfxE(EmailMessage message) => message.BccRecipients;
        private static void JEMduH0VExA3lbfYkow(object recipients) => ((EmailAddressCollection)recipients).Clear();
        private static void a8FJtR0yH3XWQulAL8g(object recipients, EmailAddress address) => ((EmailAddressCollection)recipients).Add(address);
        private static object W3TiqY3II8ucc7FVEYD(object address) => ((EmailAddress)address).Name;
        private static object F22SNO0vAYkclboj9SM(object address) => ((EmailAddress)address).Address;
        private static object OtOEVl0TP0aVG5LcAuy(object address) => ((EmailAddress)address).RoutingType;
        private static void hvYYde0kdnwyDtgVkbG(EmailAddress address, ItemId id) => address.Id = id;

        // task
        private static object VfDPS7dfaXevVrcvoNl(Task task) => task.BillingInformation;
        private static void Spc5OAdtBbhLfMkUxuY(Task task, object value) => task.BillingInformation = (string)value;
        private static StringList vMtEC8dMdq1R6Xvskwf(Task task) => task.Companies;
        private static void CD9SBEdhW7pkXsU1gTJ(Task task, StringList value) => task.Companies = value;
        private static double x4mqnddD2Rcdi42o5jY(Task task) => task.PercentComplete;
        private static void opRrpxdbxV3w4P3JbuD(Task task, double value) => task.PercentComplete = value;
        private static object AyHBSmdcxbh1Vt4Tu0s(Task task) => task.Mileage;
        private static void KGPhbXdrjRpV7YW74P4(Task task, object value) => task.Mileage = (string)value;
        private static StringList RNa48rdSU5QFY2BsSdK(Task task) => task.Contacts;
        private static void TpaJRPdCaj2A1CbVufr(Task task, StringList value) => task.Contacts = value;
        private static Recurrence VIB2cldArmgtf7yDpdN(Task task) => task.Recurrence;
        private static void tSZdY9dOVfG8qSsvNn0(Task task, Recurrence value) => task.Recurrence = value;
        private static TaskStatus f6a1HsdNfxQuG4F0voj(Task task) => task.Status;
        private static void bBGyOBdv1tvLmBGuRGw(Task task, TaskStatus value) => task.Status = value;
    }
}
