#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SolreTec.Internal.Proto.GalleNo {

  /// <summary>Holder for reflection information generated from GalleNoModule.proto</summary>
  public static partial class GalleNoModuleReflection {
    #region Descriptor
    /// <summary>File descriptor for GalleNoModule.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property is what first triggers the static constructor, so callers never see
      // an unset value on a normal read. If the constructor threw, every access raises
      // TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, once per application domain, and never changed
    /// afterwards in this class.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this exactly once and in a thread-safe way, before the first access to any
    /// static member. Because the dependency array below reads ten other Descriptor properties,
    /// their static constructors run first, and a failure in any of them also fails this one.
    /// </summary>
    static GalleNoModuleReflection() {
      // The chunks are joined in the order written into one base64 string and decoded to bytes.
      // Changing, dropping or reordering any chunk corrupts the serialized descriptor. An invalid
      // base64 string throws FormatException, which surfaces as a type initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdTdGVsbGFyV2ViX21vZHVsZS5wcm90bxIaY29tLlN0ZWxsYXJBcHBzLlN0",
            "ZWxsYXJXZWIaF1N0ZWxsYXJXZWJfY29tbW9uLnByb3RvGh1TdGVsbGFyV2Vi",
            "X21vZHVsZV9zcGlueC5wcm90bxoeU3RlbGxhcldlYl9tb2R1bGVfcm9ja2V0",
            "LnByb3RvGh1TdGVsbGFyV2ViX21vZHVsZV9waWdneS5wcm90bxomU3RlbGxh",
            "cldlYl92c3BvcnRfbW9kdWxlX3BlbmFsdHkucHJvdG8aI1N0ZWxsYXJXZWJf",
            "dnNwb3J0X21vZHVsZV9rZW5vLnByb3RvGiRTdGVsbGFyV2ViX3ZzcG9ydF9t",
            "b2R1bGVfYmFsbHMucHJvdG8aJFN0ZWxsYXJXZWJfdnNwb3J0X21vZHVsZV9y",
            "YWNlcy5wcm90bxomU3RlbGxhcldlYl92c3BvcnRfbW9kdWxlX2ZvcnR1bmEu",
            "cHJvdG8aKFN0ZWxsYXJXZWJfdnNwb3J0X21vZHVsZV9sdWNreV9zaXgucHJv",
            "dG8i9wUKDFBNb2R1bGVTdGF0ZRILCgNrZXkYASABKAkSEAoIaXNfZGlydHkY",
            "AiABKAgSRgoNZmluYWxfYm9udXNlcxgIIAEoCzIvLmNvbS5TdGVsbGFyQXBw",
            "cy5TdGVsbGFyV2ViLlBNb2R1bGVGaW5hbEJvbnVzZXMSQgoIamFja3BvdHMY",
            "CSABKAsyMC5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTW9kdWxlSmFj",
            "a3BvdHNTdGF0ZRI9CgZzcGluX3gYCiABKAsyLS5jb20uU3RlbGxhckFwcHMu",
            "U3RlbGxhcldlYi5QTW9kdWxlU3BpbnhTdGF0ZRI+CgZyb2NrZXQYFCABKAsy",
            "Li5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTW9kdWxlUm9ja2V0U3Rh",
            "dGUSQAoHcGVuYWx0eRgVIAEoCzIvLmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFy",
            "V2ViLlBNb2R1bGVQZW5hbHR5U3RhdGUSOgoEa2VubxgWIAEoCzIsLmNvbS5T",
            "dGVsbGFyQXBwcy5TdGVsbGFyV2ViLlBNb2R1bGVLZW5vU3RhdGUSPAoFYmFs",
            "bHMYFyABKAsyLS5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTW9kdWxl",
            "QmFsbHNTdGF0ZRI8CgVyYWNlcxgYIAEoCzItLmNvbS5TdGVsbGFyQXBwcy5T",
            "dGVsbGFyV2ViLlBNb2R1bGVSYWNlc1N0YXRlEkAKB2ZvcnR1bmEYGSABKAsy",
            "Ly5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTW9kdWxlRm9ydHVuYVN0",
            "YXRlEkMKCWx1Y2t5X3NpeBgaIAEoCzIwLmNvbS5TdGVsbGFyQXBwcy5TdGVs",
            "bGFyV2ViLlBNb2R1bGVMdWNreVNpeFN0YXRlEjwKBXBpZ2d5GBsgASgLMi0u",
            "Y29tLlN0ZWxsYXJBcHBzLlN0ZWxsYXJXZWIuUE1vZHVsZVBpZ2d5U3RhdGUi",
            "WQoUUE1vZHVsZUphY2twb3RzU3RhdGUSQQoIamFja3BvdHMYASADKAsyLy5j",
            "b20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTW9kdWxlSmFja3BvdFN0YXRl",
            "IkUKE1BNb2R1bGVKYWNrcG90U3RhdGUSCgoCaWQYASABKAQSDgoGYm9yZGVy",
            "GAIgASgDEhIKCmFjY3VtdWxhdGUYAyABKAIicAoTUE1vZHVsZUZpbmFsQm9u",
            "dXNlcxJECg1maW5hbF9ib251c2VzGAEgAygLMi0uY29tLlN0ZWxsYXJBcHBz",
            "LlN0ZWxsYXJXZWIuUE1vZHVsZUZpbmFsQm9udXMSEwoLbGFzdF91cGRhdGUY",
            "AiABKAMiNgoRUE1vZHVsZUZpbmFsQm9udXMSDQoFcGxhY2UYASABKA0SEgoK",
            "dG90YWxfbG9zZRgDIAEoAyJCCh5QTW9kdWxlRmluYWxCb251c0NvbmZpZ3Vy",
            "YXRpb24SDwoHbWluX2JldBgBIAEoDRIPCgdwZXJjZW50GAIgASgNItoDChRQ",
            "Q2FzaGRlc2tNb2R1bGVTdGF0ZRILCgNrZXkYASABKAkSEAoIaXNfZGlydHkY",
            "AiABKAgSNgoEa2VubxgKIAEoCzIoLmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFy",
            "V2ViLlBLZW5vUmVjZWlwdBI8CgdwZW5hbHR5GAsgASgLMisuY29tLlN0ZWxs",
            "YXJBcHBzLlN0ZWxsYXJXZWIuUFBlbmFsdHlSZWNlaXB0EjwKB2ZvcnR1bmEY",
            "DCABKAsyKy5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QRm9ydHVuYVJl",
            "Y2VpcHQSOAoFYmFsbHMYDSABKAsyKS5jb20uU3RlbGxhckFwcHMuU3RlbGxh",
            "cldlYi5QQmFsbHNSZWNlaXB0EjgKBXJhY2VzGA4gASgLMikuY29tLlN0ZWxs",
            "YXJBcHBzLlN0ZWxsYXJXZWIuUFJhY2VzUmVjZWlwdBI/CglsdWNreV9zaXgY",
            "DyABKAsyLC5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTHVja3lTaXhS",
            "ZWNlaXB0EjoKBnJvY2tldBgQIAEoCzIqLmNvbS5TdGVsbGFyQXBwcy5TdGVs",
            "bGFyV2ViLlBSb2NrZXRSZWNlaXB0InIKGlBNb2R1bGVWc3BvcnRDb25maWd1",
            "cmF0aW9uEgwKBGJldHMYASADKAQSDwoHbWF4X3dpbhgCIAEoBBI1Cgdmb3Jt",
            "YXRzGAMgASgLMiQuY29tLlN0ZWxsYXJBcHBzLlN0ZWxsYXJXZWIuUEZvcm1h",
            "dHMikQcKFFBNb2R1bGVDb25maWd1cmF0aW9uEgwKBGhhc2gYASABKAkSNQoH",
            "Zm9ybWF0cxgCIAEoCzIkLmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFyV2ViLlBG",
            "b3JtYXRzEhAKCGxvZ29fdXJsGAMgASgJEhIKCmJhbm5lcl91cmwYBCABKAkS",
            "EAoIbGFuZ3VhZ2UYBSABKAkSDwoHanBfa2V5cxgGIAMoCRJECghqYWNrcG90",
            "cxgHIAEoCzIyLmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFyV2ViLlBKYWNrcG90",
            "Q29uZmlndXJhdGlvbnMSRgoGcm9ja2V0GBQgASgLMjYuY29tLlN0ZWxsYXJB",
            "cHBzLlN0ZWxsYXJXZWIuUE1vZHVsZVJvY2tldENvbmZpZ3VyYXRpb24SRQoF",
            "YmFsbHMYFSABKAsyNi5jb20uU3RlbGxhckFwcHMuU3RlbGxhcldlYi5QTW9k",
            "dWxlVnNwb3J0Q29uZmlndXJhdGlvbhJECgRrZW5vGBYgASgLMjYuY29tLlN0",
            "ZWxsYXJBcHBzLlN0ZWxsYXJXZWIuUE1vZHVsZVZzcG9ydENvbmZpZ3VyYXRp",
            "b24SRwoHcGVuYWx0eRgXIAEoCzI2LmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFy",
            "V2ViLlBNb2R1bGVWc3BvcnRDb25maWd1cmF0aW9uEkUKBXJhY2VzGBggASgL",
            "MjYuY29tLlN0ZWxsYXJBcHBzLlN0ZWxsYXJXZWIuUE1vZHVsZVZzcG9ydENv",
            "bmZpZ3VyYXRpb24SRwoHZm9ydHVuYRgZIAEoCzI2LmNvbS5TdGVsbGFyQXBw",
            "cy5TdGVsbGFyV2ViLlBNb2R1bGVWc3BvcnRDb25maWd1cmF0aW9uEkkKCWx1",
            "Y2t5X3NpeBgaIAEoCzI2LmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFyV2ViLlBN",
            "b2R1bGVWc3BvcnRDb25maWd1cmF0aW9uEkQKBXBpZ2d5GBsgASgLMjUuY29t",
            "LlN0ZWxsYXJBcHBzLlN0ZWxsYXJXZWIuUE1vZHVsZVBpZ2d5Q29uZmlndXJh",
            "dGlvbhIwCgVmbGFncxgeIAMoCzIhLmNvbS5TdGVsbGFyQXBwcy5TdGVsbGFy",
            "V2ViLkZsYWdzEjQKB29wdGlvbnMYHyADKAsyIy5jb20uU3RlbGxhckFwcHMu",
            "U3RlbGxhcldlYi5PcHRpb25zIi0KHVBNb2R1bGVHZW5lcmF0b3JDb25maWd1",
            "cmF0aW9uEgwKBGhhc2gYASABKAlCRgoaY29tLlN0ZWxsYXJBcHBzLlN0ZWxs",
            "YXJXZWJQAaoCJVN0ZWxsYXJBcHBzLkludGVybmFsLlByb3RvLlN0ZWxsYXJX",
            "ZWJiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves the imports against the dependency array,
      // which must hold the descriptors of the files those bytes import. The outer
      // GeneratedClrTypeInfo passes null for file-level enums and extensions, so only messages are
      // mapped. Its entries must follow the order of the messages in the serialized data, and each
      // name array must follow field order. For example, PModuleState maps 13 names in order from
      // Key and IsDirty through FinalBonuses and Jackpots to Piggy, and PModuleJackpotState maps
      // Id, Border and Accumulate. Each message entry passes four nulls, meaning no oneofs, nested
      // enums, extensions or nested messages. A count or order that does not match the descriptor
      // makes the reflection build fail here, at first use of the type.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::SolreTec.Internal.Proto.GalleNo.GalleNoCommonReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoModuleSpinxReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoModuleRocketReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoModulePiggyReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoVsportModulePenaltyReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoVsportModuleKenoReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoVsportModuleBallsReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoVsportModuleRacesReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoVsportModuleFortunaReflection.Descriptor, global::SolreTec.Internal.Proto.GalleNo.GalleNoVsportModuleLuckySixReflection.Descriptor },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleState), global::SolreTec.Internal.Proto.GalleNo.PModuleState.Parser, new[]{ "Key", "IsDirty", "FinalBonuses", "Jackpots", "SpinX", "Rocket", "Penalty", "Keno", "Balls", "Races", "Fortuna", "LuckySix", "Piggy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleJackpotsState), global::SolreTec.Internal.Proto.GalleNo.PModuleJackpotsState.Parser, new[]{ "Jackpots" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleJackpotState), global::SolreTec.Internal.Proto.GalleNo.PModuleJackpotState.Parser, new[]{ "Id", "Border", "Accumulate" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleFinalBonuses), global::SolreTec.Internal.Proto.GalleNo.PModuleFinalBonuses.Parser, new[]{ "FinalBonuses", "LastUpdate" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleFinalBonus), global::SolreTec.Internal.Proto.GalleNo.PModuleFinalBonus.Parser, new[]{ "Place", "TotalLose" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleFinalBonusConfiguration), global::SolreTec.Internal.Proto.GalleNo.PModuleFinalBonusConfiguration.Parser, new[]{ "MinBet", "Percent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PCashdeskModuleState), global::SolreTec.Internal.Proto.GalleNo.PCashdeskModuleState.Parser, new[]{ "Key", "IsDirty", "Keno", "Penalty", "Fortuna", "Balls", "Races", "LuckySix", "Rocket" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleVsportConfiguration), global::SolreTec.Internal.Proto.GalleNo.PModuleVsportConfiguration.Parser, new[]{ "Bets", "MaxWin", "Formats" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleConfiguration), global::SolreTec.Internal.Proto.GalleNo.PModuleConfiguration.Parser, new[]{ "Hash", "Formats", "LogoUrl", "BannerUrl", "Language", "JpKeys", "Jackpots", "Rocket", "Balls", "Keno", "Penalty", "Races", "Fortuna", "LuckySix", "Piggy", "Flags", "Options" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SolreTec.Internal.Proto.GalleNo.PModuleGeneratorConfiguration), global::SolreTec.Internal.Proto.GalleNo.PModuleGeneratorConfiguration.Parser, new[]{ "Hash" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
