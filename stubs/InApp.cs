// Stand-in for the in-app purchase plugin's types. Only InAppManager.cs's delegates name them and nothing in the
// game buys anything, so they are empty; there is no purchase flow to answer, and nothing here ever reports paid.
public class InAppPurchase { }
public class InAppPurchaseError { }
public class InAppSkuInfo { }
public class InAppDownload { }
public class InAppVerifiSignature { }
