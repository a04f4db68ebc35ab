-- The POS back office tables the 時段業績 page reads (SQLite).
-- Stores; the HQ has a row too.
create table POS_storedat (
    NO_STORE text primary key,
    NM_STORE text not null
);

-- Users: NO_STORE is the user's store, '' for HQ staff; NO_STORE_HQ is the HQ's store.
create table POS_user (
    USER_ID text primary key,
    NO_STORE text not null default '',
    NO_STORE_HQ text not null
);

-- Sales receipts: store, register, date and time ('yyyy-MM-dd HH:mm:ss'), amount.
create table POS_receipt (
    NO_STORE text not null,
    ECR_NO text not null,
    SOLD_AT text not null,
    AMOUNT integer not null
);
