// Stand-in for the Muneris SDK (billing: Muneris.VirtualStore): purchases answer unpaid unless a test says otherwise; package queries answer priced packages from a catalog.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Muneris.VirtualStore
{
	public class VirtualStoreException : MunerisException
	{
		public VirtualStoreException(string message) : base(message) { }
	}

	public class VirtualStorePurchaseCancelledException : VirtualStoreException
	{
		public VirtualStorePurchaseCancelledException(string message) : base(message) { }
	}

	public class Product
	{
		public string ProductId;
		public string Name;

		public Product(string productId)
		{
			ProductId = productId;
			Name = productId;
		}

		public override string ToString()
		{
			return "Product " + ProductId;
		}
	}

	public class ProductPackageBundle
	{
		public Product Product;
		public int? Quantity;

		public ProductPackageBundle(Product product, int? quantity)
		{
			Product = product;
			Quantity = quantity;
		}

		public override string ToString()
		{
			return Product.ProductId + " x" + Quantity;
		}
	}

	public class AppStoreInfo
	{
		public string LocalPriceWithCurrency;
	}

	public class ProductPackage
	{
		public string PackageId;
		public string Name;
		public double Price;
		public AppStoreInfo AppStoreInfo;
		public List<ProductPackageBundle> ProductPackageBundles = new List<ProductPackageBundle>();

		public ProductPackage(string packageId, double price, params ProductPackageBundle[] bundles)
		{
			PackageId = packageId;
			Name = packageId;
			Price = price;
			AppStoreInfo = new AppStoreInfo();
			AppStoreInfo.LocalPriceWithCurrency = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
			ProductPackageBundles.AddRange(bundles);
		}

		public override string ToString()
		{
			return "ProductPackage " + PackageId + " " + AppStoreInfo.LocalPriceWithCurrency + " [" + string.Join(", ", ProductPackageBundles) + "]";
		}
	}

	public class ProductMessage : Message
	{
		public List<ProductPackageBundle> ProductPackageBundles = new List<ProductPackageBundle>();

		public ProductMessage(string text, params ProductPackageBundle[] bundles) : base(text)
		{
			ProductPackageBundles.AddRange(bundles);
		}

		public override string ToString()
		{
			return "ProductMessage \"" + Text + "\" [" + string.Join(", ", ProductPackageBundles) + "]";
		}
	}

	// An empty query asks for every package of the catalog.
	public class ProductPackageQuery
	{
		public List<string> PackageIds = new List<string>();
	}

	public interface IVirtualStoreCallback : IMunerisCallback
	{
		void OnProductsQuery(List<Product> products, VirtualStoreException exception);
		void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception);
	}

	public interface IProductMessageCallback : IMunerisCallback
	{
		void OnProductMessageReceive(ProductMessage productMessage);
	}

	public interface IPurchaseStatusCallback : IMunerisCallback
	{
		void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception);
		void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException exception);
		void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception);
		void OnProductPurchaseComplete(ProductPackage productPackage);
		void OnProductPurchaseFail(ProductPackage productPackage, VirtualStoreException e);
		void OnProductPurchaseCancel(ProductPackage productPackage);
		void OnProductRestoreComplete(ArrayList productPackages);
		void OnProductRestoreFail(VirtualStoreException e);
	}

	public class VirtualStore
	{
		// Package ids the store knows; the price of each comes from its place: $0.99, $1.99, ...
		public static List<string> Catalog = new List<string> { "coins1", "coins2", "coins3", "coins4", "coins5" };

		static bool answerPaid;

		// Only a test may make purchases answer paid.
		public static void AnswerPaidForTests(bool paid)
		{
			answerPaid = paid;
		}

		public static ProductPackage GetProductPackage(string packageId)
		{
			if (!Catalog.Contains(packageId))
				Catalog.Add(packageId);
			double price = Catalog.IndexOf(packageId) + 0.99;
			// each package holds one of its own product
			return new ProductPackage(packageId, price, new ProductPackageBundle(new Product(packageId), 1));
		}

		public static void Purchase(string packageId)
		{
			ProductPackage package = GetProductPackage(packageId);
			Debug.Log("Muneris VirtualStore: purchase " + packageId + (answerPaid ? " paid" : " not paid"));
			VirtualStoreException exception = answerPaid ? null : new VirtualStoreException("Purchase of " + packageId + " was not paid");
			Muneris.Answer<IPurchaseStatusCallback>(c => c.OnProductPackagePurchase(package, exception));
		}

		public static void QueryProductPackages(ProductPackageQuery query)
		{
			List<string> ids = query.PackageIds.Count > 0 ? query.PackageIds : new List<string>(Catalog);
			List<ProductPackage> packages = new List<ProductPackage>();
			foreach (string id in ids)
				packages.Add(GetProductPackage(id));
			Muneris.Answer<IVirtualStoreCallback>(c => c.OnProductPackagesQuery(new List<ProductPackage>(packages), null));
		}

		// Restored packages reach the purchase-status callbacks, as a restore from the store would.
		public static void FeedRestore(List<ProductPackage> packages)
		{
			Muneris.Answer<IPurchaseStatusCallback>(c => c.OnProductPackageRestore(new List<ProductPackage>(packages), null));
		}
	}
}
