-- The main database of sysaNia, in T-SQL for SQL Server: every table and column that the SQL in
-- src names. Tables read with SELECT * keep their columns in the order their readers read them.

CREATE TABLE [country] (
    [id] INT NOT NULL PRIMARY KEY,
    [name] NVARCHAR(100) NOT NULL,
    [code] NVARCHAR(2) NOT NULL,
    [is_eu] TINYINT NOT NULL DEFAULT 0,
    [lang_id] UNIQUEIDENTIFIER NOT NULL
);

CREATE TABLE [currency] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [code] NVARCHAR(3) NULL,
    [name] NVARCHAR(100) NULL,
    [value] DECIMAL(18,4) NOT NULL,
    [symbol] NVARCHAR(10) NULL,
    [symbol_pos] INT NOT NULL DEFAULT 0,
    [thepay_id] INT NOT NULL DEFAULT 0,
    [bank_iban] NVARCHAR(50) NULL,
    [bank_swift] NVARCHAR(20) NULL,
    [bank_account] NVARCHAR(50) NULL
);

CREATE TABLE [account] (
    [id_code] NVARCHAR(2) NOT NULL,
    [id_number] NVARCHAR(20) NOT NULL,
    [leader_code] NVARCHAR(2) NULL,
    [leader_number] NVARCHAR(20) NULL,
    [email] NVARCHAR(200) NULL,
    [pass] NVARCHAR(64) NULL,
    [is_rules] TINYINT NOT NULL DEFAULT 0,
    [is_personal_info] TINYINT NOT NULL DEFAULT 0,
    [is_news] TINYINT NOT NULL DEFAULT 0,
    [is_validated] TINYINT NOT NULL DEFAULT 0,
    [status] TINYINT NOT NULL DEFAULT 0,
    [level] TINYINT NOT NULL DEFAULT 0,
    [family] NVARCHAR(100) NOT NULL,
    [name] NVARCHAR(100) NOT NULL,
    [sex] TINYINT NOT NULL DEFAULT 0,
    [phone] NVARCHAR(50) NOT NULL,
    [bill_postcode] NVARCHAR(20) NOT NULL,
    [bill_country] INT NOT NULL,
    [bill_city] NVARCHAR(100) NOT NULL,
    [bill_street] NVARCHAR(200) NOT NULL,
    [bill_company] NVARCHAR(200) NULL,
    [bill_ico] NVARCHAR(20) NULL,
    [bill_dic] NVARCHAR(20) NULL,
    [post_postcode] NVARCHAR(20) NULL,
    [post_country] INT NULL,
    [post_city] NVARCHAR(100) NULL,
    [post_street] NVARCHAR(200) NULL,
    [post_company] NVARCHAR(200) NULL,
    [post_name] NVARCHAR(200) NULL,
    [bonus_balance] DECIMAL(18,2) NULL,
    [tax_rate] DECIMAL(18,4) NULL,
    [is_company] TINYINT NOT NULL DEFAULT 0,
    [company_name] NVARCHAR(200) NULL,
    [created] DATETIME NULL,
    [doc_remind_date] DATETIME NULL,
    [is_storage] TINYINT NOT NULL DEFAULT 0,
    [reg_document] VARBINARY(MAX) NULL,
    [reg_submit_document] VARBINARY(MAX) NULL,
    PRIMARY KEY ([id_code], [id_number])
);

CREATE TABLE [address] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [account_code] NVARCHAR(2) NOT NULL,
    [account_number] NVARCHAR(20) NOT NULL,
    [street] NVARCHAR(200) NOT NULL,
    [city] NVARCHAR(100) NOT NULL,
    [postcode] NVARCHAR(20) NOT NULL,
    [country_id] INT NOT NULL,
    [fio] NVARCHAR(200) NULL,
    [company] NVARCHAR(200) NULL,
    [is_active] TINYINT NOT NULL DEFAULT 1
);

CREATE TABLE [order] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [status] INT NOT NULL DEFAULT 0,
    [client_code] NVARCHAR(2) NOT NULL,
    [client_number] NVARCHAR(20) NOT NULL,
    [client_name] NVARCHAR(200) NOT NULL,
    [client_email] NVARCHAR(200) NOT NULL,
    [client_phone] NVARCHAR(50) NOT NULL,
    [client_ico] NVARCHAR(20) NULL,
    [client_dic] NVARCHAR(20) NULL,
    [bill_address] INT NOT NULL,
    [delivery_address] INT NOT NULL,
    [delivery_name] NVARCHAR(100) NULL,
    [delivery_price] DECIMAL(18,2) NULL,
    [cod_price] DECIMAL(18,2) NULL,
    [delivery_link] NVARCHAR(500) NULL,
    [discount] DECIMAL(18,2) NULL,
    [currency_id] INT NOT NULL,
    [tax_percent] DECIMAL(18,4) NULL,
    [sale_percent] DECIMAL(18,4) NULL,
    [bonus_percent] DECIMAL(18,4) NULL,
    [created] DATETIME NULL,
    [modified] DATETIME NULL,
    [paid] DATETIME NULL,
    [processed] DATETIME NULL,
    [sended] DATETIME NULL,
    [deliveried] DATETIME NULL,
    [payment_type] INT NOT NULL DEFAULT 0,
    [proform_number] BIGINT NULL,
    [invoice_number] BIGINT NULL,
    [bonus_done] TINYINT NULL,
    [is_storage_order] TINYINT NOT NULL DEFAULT 0,
    [production_started] DATETIME NULL,
    [production_finished] DATETIME NULL,
    [proform_document] VARBINARY(MAX) NULL,
    [invoice_document] VARBINARY(MAX) NULL,
    [bill_document] VARBINARY(MAX) NULL
);

CREATE TABLE [order_product] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [order_id] INT NOT NULL,
    [product_id] INT NOT NULL,
    [count] INT NOT NULL,
    [price] DECIMAL(18,2) NOT NULL,
    [dph] DECIMAL(18,2) NULL
);

CREATE TABLE [product] (
    [id] INT NOT NULL PRIMARY KEY,
    [category_id] INT NULL,
    [name] NVARCHAR(200) NULL,
    [our_product_id] INT NULL,
    [producer_id] INT NULL,
    [barcode] NVARCHAR(50) NULL,
    [producer_name] NVARCHAR(200) NULL,
    [day_recomendation] INT NULL,
    [total_count] INT NULL,
    [comment] NVARCHAR(MAX) NULL,
    [description] NVARCHAR(MAX) NULL,
    [attention] NVARCHAR(MAX) NULL,
    [day_recomendation_text] NVARCHAR(MAX) NULL,
    [is_gmo_free] TINYINT NOT NULL DEFAULT 0,
    [is_vegano] TINYINT NOT NULL DEFAULT 0,
    [is_gluten_free] TINYINT NOT NULL DEFAULT 0,
    [is_soy_free] TINYINT NOT NULL DEFAULT 0,
    [is_no_europe] TINYINT NOT NULL DEFAULT 0,
    [is_lab] TINYINT NOT NULL DEFAULT 0,
    [is_cer] TINYINT NOT NULL DEFAULT 0,
    [is_vegan_capsule] TINYINT NOT NULL DEFAULT 0,
    [is_pregnat] TINYINT NOT NULL DEFAULT 0,
    [star_rate] FLOAT NOT NULL DEFAULT 0,
    [sklad_count] INT NOT NULL DEFAULT 0,
    [V] NVARCHAR(20) NULL,
    [H] NVARCHAR(20) NULL
);

CREATE TABLE [product_price_table] (
    [product_id] INT NOT NULL,
    [valuta_id] INT NOT NULL,
    [price_base] DECIMAL(18,4) NOT NULL,
    [price_01] DECIMAL(18,4) NOT NULL,
    [price_02] DECIMAL(18,4) NOT NULL,
    [price_03] DECIMAL(18,4) NOT NULL,
    [price_04] DECIMAL(18,4) NOT NULL,
    [price_05] DECIMAL(18,4) NOT NULL,
    [price_06] DECIMAL(18,4) NOT NULL,
    [price_07] DECIMAL(18,4) NOT NULL,
    [price_08] DECIMAL(18,4) NOT NULL,
    [price_09] DECIMAL(18,4) NOT NULL,
    [price_10] DECIMAL(18,4) NOT NULL,
    [price_11] DECIMAL(18,4) NOT NULL,
    [price_12] DECIMAL(18,4) NOT NULL,
    [price_13] DECIMAL(18,4) NOT NULL,
    [price_14] DECIMAL(18,4) NOT NULL,
    [price_15] DECIMAL(18,4) NOT NULL,
    [price_16] DECIMAL(18,4) NOT NULL,
    [price_17] DECIMAL(18,4) NOT NULL,
    [price_18] DECIMAL(18,4) NOT NULL,
    [price_cost] DECIMAL(18,4) NOT NULL,
    PRIMARY KEY ([product_id], [valuta_id])
);

CREATE TABLE [product_file] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [product_id] INT NOT NULL,
    [filename] NVARCHAR(260) NOT NULL,
    [content_type] NVARCHAR(100) NOT NULL,
    [data] VARBINARY(MAX) NULL
);

CREATE TABLE [product_image] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [product_id] INT NULL,
    [fname] NVARCHAR(260) NOT NULL,
    [data] VARBINARY(MAX) NULL,
    [prevew] VARBINARY(MAX) NULL,
    [preview_w] INT NULL,
    [preview_h] INT NULL
);

CREATE TABLE [ingredient] (
    [id] INT NOT NULL PRIMARY KEY,
    [name] NVARCHAR(200) NULL
);

CREATE TABLE [units] (
    [id] INT NOT NULL PRIMARY KEY,
    [code] NVARCHAR(20) NOT NULL,
    [usymbol] NVARCHAR(20) NOT NULL,
    [ucode] NVARCHAR(20) NOT NULL
);

CREATE TABLE [product_ingredient] (
    [product_id] INT NOT NULL,
    [ingredient_id] INT NOT NULL,
    [weight] FLOAT NOT NULL,
    [unit_id] INT NOT NULL,
    [rhp] FLOAT NOT NULL,
    PRIMARY KEY ([product_id], [ingredient_id])
);

CREATE TABLE [subs] (
    [id] INT NOT NULL PRIMARY KEY,
    [name] NVARCHAR(200) NOT NULL,
    [name_sp] NVARCHAR(200) NOT NULL,
    [comment] NVARCHAR(MAX) NULL
);

CREATE TABLE [ing2sub] (
    [ing_id] INT NOT NULL,
    [sub_id] INT NOT NULL,
    [mass] FLOAT NOT NULL,
    [weight_id] INT NOT NULL,
    PRIMARY KEY ([ing_id], [sub_id])
);

CREATE TABLE [rates] (
    [id_code] NVARCHAR(2) NOT NULL,
    [id_number] NVARCHAR(20) NOT NULL,
    [product_id] INT NOT NULL,
    [ts] DATETIME NOT NULL,
    [rate] FLOAT NOT NULL,
    [comment] NVARCHAR(MAX) NOT NULL
);

CREATE TABLE [storage] (
    [id] INT NOT NULL PRIMARY KEY,
    [account_code] NVARCHAR(2) NOT NULL,
    [account_number] NVARCHAR(20) NOT NULL
);

CREATE TABLE [storage_items] (
    [storage_id] INT NOT NULL,
    [product_id] INT NOT NULL,
    [count] INT NOT NULL,
    [v] NVARCHAR(20) NULL,
    [H] NVARCHAR(20) NULL,
    PRIMARY KEY ([storage_id], [product_id])
);

CREATE TABLE [balance_history] (
    [Id] INT IDENTITY(1,1) PRIMARY KEY,
    [account_code] NVARCHAR(2) NOT NULL,
    [account_number] NVARCHAR(20) NOT NULL,
    [order_id] INT NOT NULL,
    [value] DECIMAL(18,2) NOT NULL,
    [ts] DATETIME NOT NULL,
    [reason] INT NOT NULL
);

CREATE TABLE [level_stat] (
    [id_code] NVARCHAR(2) NOT NULL,
    [id_number] NVARCHAR(20) NOT NULL,
    [orders_summ] DECIMAL(18,2) NOT NULL DEFAULT 0,
    [childs_summ] INT NOT NULL DEFAULT 0,
    [last_check_date] DATETIME NULL,
    PRIMARY KEY ([id_code], [id_number])
);

CREATE TABLE [level_stat_history] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [id_code] NVARCHAR(2) NOT NULL,
    [id_number] NVARCHAR(20) NOT NULL,
    [summ_diff] DECIMAL(18,2) NOT NULL,
    [childs_diff] INT NOT NULL,
    [order_id] INT NULL,
    [id_child_code] NVARCHAR(2) NULL,
    [id_child_number] NVARCHAR(20) NULL
);

CREATE TABLE [leaders] (
    [account_code] NVARCHAR(2) NOT NULL,
    [account_number] NVARCHAR(20) NOT NULL,
    [summ] DECIMAL(18,2) NOT NULL,
    [subs] INT NOT NULL,
    PRIMARY KEY ([account_code], [account_number])
);

CREATE TABLE [leaders_2024] (
    [account_code] NVARCHAR(2) NOT NULL,
    [account_number] NVARCHAR(20) NOT NULL,
    [summ] DECIMAL(18,2) NOT NULL,
    [subs] INT NOT NULL,
    [net_summ] DECIMAL(18,2) NOT NULL,
    [net_subs] INT NOT NULL,
    PRIMARY KEY ([account_code], [account_number])
);

CREATE TABLE [Suppliers] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [name] NVARCHAR(200) NULL,
    [ICO] NVARCHAR(20) NULL,
    [DIC] NVARCHAR(20) NULL,
    [Street] NVARCHAR(200) NOT NULL,
    [City] NVARCHAR(100) NOT NULL,
    [Index] INT NOT NULL,
    [Country] NVARCHAR(100) NOT NULL,
    [Telephone] NVARCHAR(50) NOT NULL,
    [Telephone_two] NVARCHAR(50) NULL,
    [Fax] NVARCHAR(50) NULL,
    [Email] NVARCHAR(200) NULL
);

CREATE TABLE [bank_docs] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [date] DATETIME NULL,
    [month] INT NOT NULL,
    [currency_id] INT NOT NULL,
    [document_name] NVARCHAR(260) NULL,
    [document] VARBINARY(MAX) NULL
);

CREATE TABLE [downloads] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [group] NVARCHAR(100) NOT NULL,
    [file_name] NVARCHAR(260) NOT NULL,
    [content_type] NVARCHAR(100) NOT NULL,
    [data] VARBINARY(MAX) NULL
);

CREATE TABLE [feedback] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [email] NVARCHAR(200) NOT NULL,
    [message] NVARCHAR(MAX) NOT NULL,
    [response] NVARCHAR(MAX) NULL,
    [created] DATETIME NOT NULL,
    [done] DATETIME NULL
);

CREATE TABLE [captcha] (
    [id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [code] INT NOT NULL,
    [bmp] VARBINARY(MAX) NOT NULL,
    [ts] DATETIME NOT NULL
);

CREATE TABLE [pass_recovery_token] (
    [email] NVARCHAR(200) NOT NULL,
    [token] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY
);

CREATE TABLE [account_regsubmit_token] (
    [acc_code] NVARCHAR(2) NOT NULL,
    [acc_number] NVARCHAR(20) NOT NULL,
    [leader_code] NVARCHAR(2) NOT NULL,
    [leader_number] NVARCHAR(20) NOT NULL,
    [token] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    [created] DATETIME NOT NULL,
    [done] DATETIME NULL,
    [ip] NVARCHAR(50) NULL
);

CREATE TABLE [telegram_updates] (
    [id] INT NOT NULL PRIMARY KEY,
    [t_ts] DATETIME NOT NULL,
    [s_ts] DATETIME NOT NULL,
    [chat_id] BIGINT NOT NULL,
    [from_id] BIGINT NOT NULL,
    [from_name] NVARCHAR(100) NULL,
    [from_lang] NVARCHAR(10) NULL,
    [msg_id] INT NOT NULL,
    [text] NVARCHAR(MAX) NULL
);

CREATE TABLE [telegram_subscribers] (
    [user_id] BIGINT NOT NULL PRIMARY KEY,
    [user_name] NVARCHAR(100) NULL,
    [user_lang] NVARCHAR(10) NULL,
    [chat_id] BIGINT NOT NULL,
    [by_upd_id] INT NOT NULL
);
